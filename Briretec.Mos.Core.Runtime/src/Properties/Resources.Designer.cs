namespace Briretec.Mos.Core.Runtime.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Briretec.Mos.Core.Runtime.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Error_MonJurassicMosUtils_SetDeviceProperty_Property___0___not_found
        {
            get
            {
                return ResourceManager.GetString("Error_MonJurassicMosUtils_SetDeviceProperty_Property___0___not_found", resourceCulture);
            }
        }

        internal static string Error_MonJurassicMosUtils_SetDeviceProperty_Target_device___0___not_found
        {
            get
            {
                return ResourceManager.GetString("Error_MonJurassicMosUtils_SetDeviceProperty_Target_device___0___not_found" +
                        "", resourceCulture);
            }
        }

        internal static string Error_MonJurassicMosUtils_SetStoreProperty_Target_store___0___not_found
        {
            get
            {
                return ResourceManager.GetString("Error_MonJurassicMosUtils_SetStoreProperty_Target_store___0___not_found", resourceCulture);
            }
        }

        internal static string Error_MonJurassicMosUtils_SetTagProperty_Target_tag___0___not_found
        {
            get
            {
                return ResourceManager.GetString("Error_MonJurassicMosUtils_SetTagProperty_Target_tag___0___not_found", resourceCulture);
            }
        }

        internal static string Error_MonRuntimeExpression_RunScriptCore_Failed_to_execute_expression___0_
        {
            get
            {
                return ResourceManager.GetString("Error_MonRuntimeExpression_RunScriptCore_Failed_to_execute_expression___0_", resourceCulture);
            }
        }

        internal static string Error_MonRuntimeModule_UpdateSnapshotCore_Failed_to_parse_code__
        {
            get
            {
                return ResourceManager.GetString("Error_MonRuntimeModule_UpdateSnapshotCore_Failed_to_parse_code__", resourceCulture);
            }
        }

        internal static string Error_MonRuntimeMqttManager_FailedToPublishMessages
        {
            get
            {
                return ResourceManager.GetString("Error_MonRuntimeMqttManager_FailedToPublishMessages", resourceCulture);
            }
        }

        internal static string Error_MonRuntimeMqttManager_FailedToStartMqttServer
        {
            get
            {
                return ResourceManager.GetString("Error_MonRuntimeMqttManager_FailedToStartMqttServer", resourceCulture);
            }
        }

        internal static string Error_MonRuntimeMqttManager_FailedToStopMqttServer
        {
            get
            {
                return ResourceManager.GetString("Error_MonRuntimeMqttManager_FailedToStopMqttServer", resourceCulture);
            }
        }

        internal static string Error_MonRuntimeOpcUaManager_AddCertificateToStore_Failed_to_append_security_certificate
        {
            get
            {
                return ResourceManager.GetString("Error_MonRuntimeOpcUaManager_AddCertificateToStore_Failed_to_append_security_" +
                        "certificate", resourceCulture);
            }
        }

        internal static string MonOpcUaNodeManager_The_client_timeout_of_the_historical_request
        {
            get
            {
                return ResourceManager.GetString("MonOpcUaNodeManager_The_client_timeout_of_the_historical_request", resourceCulture);
            }
        }

        internal static string Text_MonRuntimeMqttManager_MqttServerWasStartedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("Text_MonRuntimeMqttManager_MqttServerWasStartedSuccessfully", resourceCulture);
            }
        }

        internal static string Text_MonRuntimeMqttManager_MqttServerWasStoppedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("Text_MonRuntimeMqttManager_MqttServerWasStoppedSuccessfully", resourceCulture);
            }
        }
    }
}
