namespace Briretec.Mos.Server.Properties {
    /// <summary>
    ///   Класс ресурса со сильной типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Briretec.Mos.Server.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со сильной типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное значение {0}.
        /// </summary>
        internal static string Common_Error_WrongValueOf {
            get {
                return ResourceManager.GetString("Common_Error_WrongValueOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The value &apos;{0}&apos; is null or whitespace..
        /// </summary>
        internal static string Error_ArgumentIsNulOrWhitespace {
            get {
                return ResourceManager.GetString("Error_ArgumentIsNulOrWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вызов &apos;{0}&apos; завершился с ошибкой: {1}.
        /// </summary>
        internal static string Error_CallToFailed {
            get {
                return ResourceManager.GetString("Error_CallToFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция не поддерживается сервером.
        /// </summary>
        internal static string Error_CommandIsNotSupportedOnServer {
            get {
                return ResourceManager.GetString("Error_CommandIsNotSupportedOnServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не могу сохранить данные: {0}.
        /// </summary>
        internal static string Error_FailedToSaveData {
            get {
                return ResourceManager.GetString("Error_FailedToSaveData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Transaction uuid должен быть уникальным.
        /// </summary>
        internal static string Error_IllegalTransactionUuid {
            get {
                return ResourceManager.GetString("Error_IllegalTransactionUuid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to open file with changelog: {0}.
        /// </summary>
        internal static string Error_MonChangelog_FailedToLoadChangelogFromFile {
            get {
                return ResourceManager.GetString("Error_MonChangelog_FailedToLoadChangelogFromFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Changelog contains one element, unable to remove last one..
        /// </summary>
        internal static string Error_MonChangelog_RemoveLastLog_Changelog_contains_one_element {
            get {
                return ResourceManager.GetString("Error_MonChangelog_RemoveLastLog_Changelog_contains_one_element", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File save operation aborted:{0}.
        /// </summary>
        internal static string Error_MonChangeLog_SafetySaveToFile_FailedToSaveChangelogToFile {
            get {
                return ResourceManager.GetString("Error_MonChangeLog_SafetySaveToFile_FailedToSaveChangelogToFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Changelog item with uid:&apos;{0}&apos; not found.
        /// </summary>
        internal static string Error_MonChangeLogItem_BadChangelogItemUid {
            get {
                return ResourceManager.GetString("Error_MonChangeLogItem_BadChangelogItemUid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to found Administrators role, update canceled.
        /// </summary>
        internal static string Error_MonDataUpgrade_UpdateTo1_3_UnableToFoundAdminRole {
            get {
                return ResourceManager.GetString("Error_MonDataUpgrade_UpdateTo1_3_UnableToFoundAdminRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upgrader for version {0} not found.
        /// </summary>
        internal static string Error_MonDataUpgrade_UpgraderForVersionNotFound {
            get {
                return ResourceManager.GetString("Error_MonDataUpgrade_UpgraderForVersionNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File does not contain a definition for &apos;{0}&apos;.
        /// </summary>
        internal static string Error_MonEntryServerSettings_FileDoesNotContainADefinitionFor {
            get {
                return ResourceManager.GetString("Error_MonEntryServerSettings_FileDoesNotContainADefinitionFor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The directory &apos;{0}&apos; does not exist..
        /// </summary>
        internal static string Error_MonServer_DirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("Error_MonServer_DirectoryDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to find specified certificate: {0}.
        /// </summary>
        internal static string Error_MonServer_FailedToFindCertificateByThumbprint {
            get {
                return ResourceManager.GetString("Error_MonServer_FailedToFindCertificateByThumbprint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to initialize data repository.
        /// </summary>
        internal static string Error_MonServer_FailedToGetRepository {
            get {
                return ResourceManager.GetString("Error_MonServer_FailedToGetRepository", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The file &apos;{0}&apos; does not exist..
        /// </summary>
        internal static string Error_MonServer_FileDoesNotExist {
            get {
                return ResourceManager.GetString("Error_MonServer_FileDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в процессе чтения данных. Параметр, предназначенный только для чтения, уже записан..
        /// </summary>
        internal static string Error_MonServer_GetEntities_ContextIsSynchronized {
            get {
                return ResourceManager.GetString("Error_MonServer_GetEntities_ContextIsSynchronized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Modify server data operation failed: {0}.
        /// </summary>
        internal static string Error_MonServer_ModifyData_ErrorFormat {
            get {
                return ResourceManager.GetString("Error_MonServer_ModifyData_ErrorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После остановки сервера операции недопустимы..
        /// </summary>
        internal static string Error_MonServer_NoOperationsAllowedAfterServerStopped {
            get {
                return ResourceManager.GetString("Error_MonServer_NoOperationsAllowedAfterServerStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В один момент времени может быть использован только один запущенный сервер.
        /// </summary>
        internal static string Error_MonServer_OnlyOneRunningServerAtTime {
            get {
                return ResourceManager.GetString("Error_MonServer_OnlyOneRunningServerAtTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на For some reason OPC-UA service was not started. Unable to start OPC-UA service again..
        /// </summary>
        internal static string Error_MonServer_ReinitializeOpcUaServer_TheWasNotStarted {
            get {
                return ResourceManager.GetString("Error_MonServer_ReinitializeOpcUaServer_TheWasNotStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can&apos;t restart the server because server not running..
        /// </summary>
        internal static string Error_MonServer_Restart_Can_t_restart_the_server_because_server_not_running {
            get {
                return ResourceManager.GetString("Error_MonServer_Restart_Can_t_restart_the_server_because_server_not_running", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to set server culture and regional settings: &apos;{0}&apos;..
        /// </summary>
        internal static string Error_MonServer_Start_Unable_to_set_server_culture_and_regional_settings___0_ {
            get {
                return ResourceManager.GetString("Error_MonServer_Start_Unable_to_set_server_culture_and_regional_settings___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to generate device id. No physical network devices found. Server running only in demo mode..
        /// </summary>
        internal static string Error_MonServer_StartCore_Failed_to_generate_device_id__No_physical_network_devices_found__Server_running_only_in_demo_mode {
            get {
                return ResourceManager.GetString("Error_MonServer_StartCore_Failed_to_generate_device_id__No_physical_network_devices_found__Server_running_only_in_demo_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start and stop of server must be called in same thread.
        /// </summary>
        internal static string Error_MonServer_StartStopMustBeCalledInTheSameThread {
            get {
                return ResourceManager.GetString("Error_MonServer_StartStopMustBeCalledInTheSameThread", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to load certificate. No private key found..
        /// </summary>
        internal static string Error_MonServer_TryLoadOwnCertificate_Unable_to_load_certificate__No_private_key_found {
            get {
                return ResourceManager.GetString("Error_MonServer_TryLoadOwnCertificate_Unable_to_load_certificate__No_private_key_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to find object for specified properties..
        /// </summary>
        internal static string Error_MonServer_UnableToFindRuntimeObject {
            get {
                return ResourceManager.GetString("Error_MonServer_UnableToFindRuntimeObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to load the specified server security certificate: &quot;{0}&quot;.
        /// </summary>
        internal static string Error_MonServer_UnableToLoadSpecifiedServerSecurityCertificate {
            get {
                return ResourceManager.GetString("Error_MonServer_UnableToLoadSpecifiedServerSecurityCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bad descriptor uid: &apos;{0}&apos;.
        /// </summary>
        internal static string Error_MonServer_UpdateDataCore_BadDescriptorUid {
            get {
                return ResourceManager.GetString("Error_MonServer_UpdateDataCore_BadDescriptorUid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can&apos;t upload configuration because server not running..
        /// </summary>
        internal static string Error_MonServer_UploadConfig_Can_t_upload_configuration_because_server_not_running {
            get {
                return ResourceManager.GetString("Error_MonServer_UploadConfig_Can_t_upload_configuration_because_server_not_running", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Configuration version is not supported. Please use config file version or earlier..
        /// </summary>
        internal static string Error_MonServer_UploadConfig_Configuration_version_is_not_supported__Please_use_config_file_version_or_early {
            get {
                return ResourceManager.GetString("Error_MonServer_UploadConfig_Configuration_version_is_not_supported__Please_use_config_file_version_or_early", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to create backup: file &apos;{0}&apos; not found..
        /// </summary>
        internal static string Error_MonServer_UploadConfig_Failed_to_create_backup {
            get {
                return ResourceManager.GetString("Error_MonServer_UploadConfig_Failed_to_create_backup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to start server. Automatic rollback is not supported. Please set up server manually..
        /// </summary>
        internal static string Error_MonServer_UploadConfig_Unable_to_start_server {
            get {
                return ResourceManager.GetString("Error_MonServer_UploadConfig_Unable_to_start_server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Версия файла с данными &apos;{0}&apos; не совместима с текущей версией сервера..
        /// </summary>
        internal static string Error_MonServer_VerisonOfDataFileIsNotCompatible {
            get {
                return ResourceManager.GetString("Error_MonServer_VerisonOfDataFileIsNotCompatible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Wrong server uid = &apos;{0}&apos;.
        /// </summary>
        internal static string Error_MonServerStartupFile_WrongServerUID {
            get {
                return ResourceManager.GetString("Error_MonServerStartupFile_WrongServerUID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервер уже запущен.
        /// </summary>
        internal static string Error_MonServert_ServerAlreadyRunning {
            get {
                return ResourceManager.GetString("Error_MonServert_ServerAlreadyRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server data not loaded.
        /// </summary>
        internal static string Error_ServerDataIsNotLoaded {
            get {
                return ResourceManager.GetString("Error_ServerDataIsNotLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на User with username &apos;{0}&apos; not found or password doesn&apos;t match to username.
        /// </summary>
        internal static string Error_UnknownUsernameOrIncorrectPassword {
            get {
                return ResourceManager.GetString("Error_UnknownUsernameOrIncorrectPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные сохранены.
        /// </summary>
        internal static string Log_DataSaved {
            get {
                return ResourceManager.GetString("Log_DataSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Client [{0}] connected..
        /// </summary>
        internal static string Log_MonServer_ClientConnected {
            get {
                return ResourceManager.GetString("Log_MonServer_ClientConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Client [{0}] disconnected..
        /// </summary>
        internal static string Log_MonServer_ClientDisconnected {
            get {
                return ResourceManager.GetString("Log_MonServer_ClientDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The server was successfully started.
        /// </summary>
        internal static string Log_MonServerStartedSuccessfully {
            get {
                return ResourceManager.GetString("Log_MonServerStartedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The server was successfully stopped.
        /// </summary>
        internal static string Log_MonServerWasStoppedSuccessfully {
            get {
                return ResourceManager.GetString("Log_MonServerWasStoppedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can&apos;t set value for field when service already runinig..
        /// </summary>
        internal static string MonServer_CantSetFieldServiceAlreadyRunning {
            get {
                return ResourceManager.GetString("MonServer_CantSetFieldServiceAlreadyRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}).
        /// </summary>
        internal static string MonServer_Log_Expression___0__ {
            get {
                return ResourceManager.GetString("MonServer_Log_Expression___0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server URL is not defined..
        /// </summary>
        internal static string MonServer_ServerUIDisNotDefined {
            get {
                return ResourceManager.GetString("MonServer_ServerUIDisNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [Устройство].
        /// </summary>
        internal static string Text_MonServer_Log_Device {
            get {
                return ResourceManager.GetString("Text_MonServer_Log_Device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [OPC-UA].
        /// </summary>
        internal static string Text_MonServer_Log_OpcUa {
            get {
                return ResourceManager.GetString("Text_MonServer_Log_OpcUa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [Модуль &apos;{0}&apos;].
        /// </summary>
        internal static string Text_MonServer_Log_Script_Module___0__ {
            get {
                return ResourceManager.GetString("Text_MonServer_Log_Script_Module___0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [Сервер].
        /// </summary>
        internal static string Text_MonServer_Log_ServerRuntime {
            get {
                return ResourceManager.GetString("Text_MonServer_Log_ServerRuntime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [Хранилище &apos;{0}&apos;].
        /// </summary>
        internal static string Text_MonServer_Log_Store_Provider___0__ {
            get {
                return ResourceManager.GetString("Text_MonServer_Log_Store_Provider___0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на шаблон URN сервера.
        /// </summary>
        internal static string Text_MonServer_ReissueServerCertificate_UrnTemplate {
            get {
                return ResourceManager.GetString("Text_MonServer_ReissueServerCertificate_UrnTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server security certificate was created.
        /// </summary>
        internal static string Text_MonServer_ServerSecurityCertificateWasCreated {
            get {
                return ResourceManager.GetString("Text_MonServer_ServerSecurityCertificateWasCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server starting.
        /// </summary>
        internal static string Text_MonServer_ServerStarting {
            get {
                return ResourceManager.GetString("Text_MonServer_ServerStarting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server culture and regional settings:
        /// </summary>
        internal static string Text_MonServer_Start_Server_culture_and_regional_settings__ {
            get {
                return ResourceManager.GetString("Text_MonServer_Start_Server_culture_and_regional_settings__", resourceCulture);
            }
        }
    }
}
