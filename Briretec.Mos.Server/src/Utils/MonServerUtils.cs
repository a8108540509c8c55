/*
 * Names and locates the server's own certificate files. They sit in a Certificates/Own folder
 * beneath the MonMosUtils.PROGRAM_DATA_FOLDER subfolder of the common application data directory,
 * as a DER and a PFX file named from the current branding's SslFileName.
 */
using System;
using System.IO;

using Briretec.Common.Utils;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Server.Utils
{
    public class MonServerUtils
    {
        /// <summary>
        /// Имя каталога для хранения сертификатов
        /// </summary>
        public const string CERTIFICATES_FOLDER_NAME = "Certificates";

        /// <summary>
        /// Имя каталога для хранения собственных сертификатов
        /// </summary>
        public const string OWN_CERTIFICATES_FOLDER_NAME = "Own";

        /// <summary>
        /// Computed once at type initialization from MonBranding.Current, so a later change of
        /// branding does not alter these names.
        /// </summary>
        public static readonly string OWN_CERTIFICATE_FILE_DER = MonBranding.Current.SslFileName + ".der";

        public static readonly string OWN_CERTIFICATE_FILE_PFX = MonBranding.Current.SslFileName + ".pfx";

        public const string DEFAULT_OWN_CERTIFICATE_PASSWORD = "";

        private static string ownCertificatesFolderPath;

        public static string OwnPkiFolderPath
        {
            get
            {
                // The path is built on first access and cached in the static field; later reads
                // return the same string.
                if (ownCertificatesFolderPath == null)
                {
                    ownCertificatesFolderPath =
                          Path.Combine(MonFileUtils.GetFolderPathEx
                                        (
                                           Environment.SpecialFolder.CommonApplicationData
                                        ),
                                           MonMosUtils.PROGRAM_DATA_FOLDER,
                                           CERTIFICATES_FOLDER_NAME,
                                           OWN_CERTIFICATES_FOLDER_NAME
                                        );
                }

                // The full PFX and DER file names below combine this folder with the file names
                // above, for example <CommonApplicationData>/<program
                // folder>/Certificates/Own/<SslFileName>.pfx.
                return ownCertificatesFolderPath;
            }
        }

        /// <summary>
        ///     Полное имя OWN PFX-файла
        /// </summary>
        public static string OwnPfxFileName => Path.Combine(OwnPkiFolderPath, OWN_CERTIFICATE_FILE_PFX);

        /// <summary>
        ///     Получить имя OWN DER-файла
        /// </summary>
        /// <returns>
        ///     Полное имя DER-файла
        /// </returns>
        public static string OwnDerFileName => Path.Combine(OwnPkiFolderPath, OWN_CERTIFICATE_FILE_DER);
    }
}
