/*
 * Server configuration made of settings, tag groups, tags, devices and device groups. It converts
 * to and from JSON with the shared default serializer settings, and can also be produced as Base64
 * text of the zipped JSON.
 */
using System;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ServerManagement
{
    public class MonServerConfig
    {
        #region Constants

        /// <summary>
        /// Extension for plain JSON configuration files, without and with the leading dot.
        /// </summary>
        public const string JSON_FILE_EXTENSION_WITHOUT_DOT = "jc";
        public const string JSON_FILE_EXTENSION = "." + JSON_FILE_EXTENSION_WITHOUT_DOT;


        /// <summary>
        /// Extension for zipped configuration files, without and with the leading dot.
        /// </summary>
        public const string ZIP_FILE_EXTENSION_WITHOUT_DOT = "zc";
        public const string ZIP_FILE_EXTENSION = "." + ZIP_FILE_EXTENSION_WITHOUT_DOT;

        #endregion

        #region Constructors

        public MonServerConfig()
        {
            // A new instance always starts with Settings set, though the setter or deserialization
            // may replace it.
            Settings = new MonServerConfigSettings();
        }

        #endregion

        #region Public Properties

        public MonServerConfigSettings Settings { get; set; }
        public MonTagGroupPrototype[] TagGroups { get; set; }
        public MonTagPrototype[] Tags { get; set; }
        public IMonDevicePrototype[] Devices { get; set; }
        public MonDeviceGroupPrototype[] DeviceGroups { get; set; }

        #endregion

        #region Public Methods

        public static MonServerConfig FromJson(string json)
        {
            var settings = MonJsonUtils.DefaultSerializationSettings;
            return JsonConvert.DeserializeObject<MonServerConfig>(json, settings);
        }

        public string ToJson()
        {
            var settings = MonJsonUtils.DefaultSerializationSettings;
            return JsonConvert.SerializeObject(this, settings);
        }

        public string ToCompressed()
        {
            // Base64-encodes the zipped bytes so the result can be carried as plain text.
            return Convert.ToBase64String( MonFileUtils.Zip(ToJson()));
        }
        #endregion


    }
}
