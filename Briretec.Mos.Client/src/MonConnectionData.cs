/*
 * Holds the settings for one connection (host, port, user name, password and timeout) and raises
 * PropertyChanged whenever one of them is set to a different value. The Fill methods copy these
 * values into a MonClient or into another instance of this class. Attributes on the properties
 * declare their validation rules, and the password is serialized through a custom JSON converter.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Briretec.Mos.Client.Properties;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Client
{
	[DisplayName(DISPLAY_NAME)]
	public class MonConnectionData : INotifyPropertyChanged, ICloneable
	{
		public const string DISPLAY_NAME = "Connection";
		public const string TIMEOUT_FIELD_NAME = "Timeout";

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public object Clone()
		{
			// MemberwiseClone makes a shallow copy, so the clone also holds the same
			// PropertyChanged delegate and calls this instance's subscribers, with the clone as
			// sender.
			return MemberwiseClone();
		}

		public void FillClient([NotNull] MonClient client)
		{
			if (client == null) throw new ArgumentNullException("client");

			client.Host = Host;
			client.Port = Port;
			client.UserName = Username;
			client.Password = Password;
			client.Timeout = Timeout;
		}

		public virtual void FillConnectionData([NotNull] MonConnectionData connectionData)
		{
			if (connectionData == null) throw new ArgumentNullException("connectionData");

			// Assigning through the target's setters means the target raises PropertyChanged only
			// for values that differ from its own.
			connectionData.Host = Host;
			connectionData.Port = Port;
			connectionData.Username = Username;
			connectionData.Password = Password;
			connectionData.Timeout = Timeout;
		}

		private string _username = "admin";
		
		[MonBlankValidation(FieldName = "Hostname")] [MonHostValidation()]
		public string Host
		{
			get => _host;
			set
			{
				// An equal value returns early so no change event fires, and string == compares
				// ordinally, so a change in letter case alone still counts as a change.
				if (value == _host) return;
				_host = value;
				RaisePropertyChanged();
			}
		}

		[MonUsernameValidation(FieldName = "Username")]
		public string Username
		{
			get => _username;
			set
			{
				if (value == _username) return;
				_username = value;
				RaisePropertyChanged();
			}
		}

		private string _password = "";

		[MonUserPasswordValidation(FieldName = "Password")]
		[JsonConverter(typeof(MonXorEncryptJsonConverter))]
		public string Password
		{
			get => _password;
			set
			{
				if (value == _password) return;
				_password = value;
				RaisePropertyChanged();
			}
		}

		private ushort _port = MonInteractionUtils.DEFAULT_PORT;
		
		public ushort Port
		{
			get => _port;
			set
			{
				if (value == _port) return;
				_port = value;
				RaisePropertyChanged();
			}
		}

		private string _host = MonClient.DEFAULT_HOST;

		private int _timeout = MonClient.DEFAULT_TIMEOUT;

		[MonIntGreaterThanValidation(Second = MonClient.MIN_TIMEOUT, FieldName = TIMEOUT_FIELD_NAME)]
		[MonIntLessThanValidation(Second = MonClient.MAX_TIMEOUT, FieldName = TIMEOUT_FIELD_NAME)]
		public int Timeout
		{
			get => _timeout;
			set
			{
				if (value == _timeout) return;
				_timeout = value;
				// The constant equals the property name "Timeout", so listeners get the same name
				// that CallerMemberName would supply.
				RaisePropertyChanged(TIMEOUT_FIELD_NAME);
			}
		}
	}
}
