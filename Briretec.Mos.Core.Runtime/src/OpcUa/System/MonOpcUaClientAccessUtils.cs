/*
 * Decides whether an OPC UA client user may read, write, browse, call or read history on a node
 * backed by a runtime object or property. Callers first use ClientAccessChecksRequired, which
 * turns a username identity into a runtime user, and pass the result to AccessIsDenied.
 * AccessIsDenied maps the operation to a client-access permission, then asks the object itself and
 * falls back to the user's category rights. CorrectValueStatus applies the read decision to data
 * values by blanking them in place.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime.OpcUa.Variables;
using Briretec.Mos.Core.Security.Runtime;
using Opc.Ua;

namespace Briretec.Mos.Core.Runtime.OpcUa.System {
    public static class MonOpcUaClientAccessUtils {

        public enum MonOpcUaClientOpType {

            Read, 
            Write, 
            Browse, 
            Call, 
            ReadHistory
        }

        /// <summary>
        /// Returns true only for a UserName token; null, anonymous and other token types bypass all
        /// checks. A true result can come with a null user when the token has no name or no runtime
        /// user is found at the weak path built from it.
        /// </summary>
        public static bool ClientAccessChecksRequired(MonRuntimeContext runtimeContext, IUserIdentity userIdentity, out MonRuntimeUser? user){
            
            user = null;

            if (userIdentity != null && userIdentity.TokenType == UserTokenType.UserName){

                if (userIdentity.GetIdentityToken() is UserNameIdentityToken identityToken && identityToken.UserName != null){
	                runtimeContext.TryFindObject(MonPathUtils.GetUserWeakPath(identityToken.UserName), out user!);
                }

                return true;
            }

            return false;
        }

        public static bool AccessIsDenied([CanBeNull] MonRuntimeUser user, IMonOpcUaNode node, MonOpcUaClientOpType operationType){

            // Denial is the default: a null or disabled user is denied every operation, even those
            // the mapping below would allow outright.
            var isDenied = true;

            if (user != null && user.IsEnabled) {
                    
                MonClientAccessPermissions permission;
                IMonRuntimeObject objToCheck;

                // A runtime object maps each operation type one to one onto a permission and is
                // checked itself.
                if (node.UnknownRuntimeObject is IMonRuntimeObject runtimeObject) {
                    
                    objToCheck = runtimeObject;
                    
                    switch (operationType) {

                        case MonOpcUaClientOpType.Read:
                            permission = MonClientAccessPermissions.ReadValue;
                            break;

                        case MonOpcUaClientOpType.Write:
                            permission = MonClientAccessPermissions.WriteValue;
                            break;

                        case MonOpcUaClientOpType.Browse:
                            permission = MonClientAccessPermissions.Browsing;
                            break;

                        case MonOpcUaClientOpType.ReadHistory:
                            permission = MonClientAccessPermissions.ReadHistory;
                            break;

                        case MonOpcUaClientOpType.Call:
                            permission = MonClientAccessPermissions.Execute;
                            break;

                        default:

                            throw new ArgumentOutOfRangeException(nameof(operationType));
                    }
                }
                else if (node.UnknownRuntimeObject is MonRuntimeObjectProperty property) {

                    objToCheck = property.Owner;

                    if (operationType == MonOpcUaClientOpType.Read) {
                        
                        switch (property.PropertyType) {

                            case MonRuntimePropertyType.Mos:
                                permission = MonClientAccessPermissions.ReadSetting;
                                break;

                            case MonRuntimePropertyType.Engineering:
                                permission = MonClientAccessPermissions.ReadDiagnostic;
                                break;

                            case MonRuntimePropertyType.OpcUa:
                                // Reading an OpcUa property is allowed for any enabled user
                                // without further checks.
                                return false;
                                
                            default:
                                throw new ArgumentOutOfRangeException(nameof(property.PropertyType));
                        }
                    }
                    else if (operationType == MonOpcUaClientOpType.Write) {
                        
                        switch (property.PropertyType) {

                            case MonRuntimePropertyType.Mos:
                                permission = MonClientAccessPermissions.WriteSetting;
                                break;

                            case MonRuntimePropertyType.Engineering:
                                permission = MonClientAccessPermissions.WriteDiagnostic;
                                break;

                            case MonRuntimePropertyType.OpcUa:
                                // Writing an OpcUa property requires Execute rather than a write
                                // permission.
                                permission = MonClientAccessPermissions.Execute;
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    else if (operationType == MonOpcUaClientOpType.Browse) {

                        permission = MonClientAccessPermissions.Browsing;
                    }
                    else {

                        throw new ArgumentOutOfRangeException(nameof(operationType));
                    }
                }
                else {

                    throw new ArgumentOutOfRangeException(nameof(node));
                }

                // Browsing an object organized as a Folder is always allowed, whatever the user's
                // rights.
                if (permission == MonClientAccessPermissions.Browsing) {

                    if (objToCheck is IMonRuntimeOpcUaOrganize {OrganizeType: MonOpcUaOrganizeType.Folder}) {

                        return false;
                    }
                }

                // The object may decide access itself, and only an Undefined answer falls back to
                // the user's rights for the object's category. Accept allows access; any other
                // answer keeps the denial.
                var localResult = MonLocalClientAccessResult.Undefined;

                if (objToCheck is IMonRuntimeLocalClientAccessObject localAccessObject) {

                    localResult = localAccessObject.HasClientAccess(user, permission);
                }

                if (localResult == MonLocalClientAccessResult.Undefined) {

                    isDenied = !user.HasClientAccess(objToCheck.Category, permission);
                }
                else if (localResult == MonLocalClientAccessResult.Accept) {

                    isDenied = false;
                }
            }

            return isDenied;
        }

        /// <summary>
        /// Wraps the single value in an array so both overloads share the same logic.
        /// </summary>
        public static void CorrectValueStatus(MonRuntimeUser user, IMonOpcUaVariable variable, DataValue value){

            CorrectValueStatus(user, variable, new[]{value});
        }

        /// <summary>
        /// Does nothing when reading is allowed. Otherwise each non-null value is changed in place:
        /// both timestamps are set to DateTime.MinValue, the value is cleared and the status
        /// becomes BadUserAccessDenied, so the client sees the denial instead of data.
        /// </summary>
        public static void CorrectValueStatus(MonRuntimeUser user, IMonOpcUaVariable variable, DataValue[] values){

            if (!AccessIsDenied(user, variable, MonOpcUaClientAccessUtils.MonOpcUaClientOpType.Read)) {

                return;
            }

            foreach (var value in values) {

                if (value != null) {

                    value.SourceTimestamp = DateTime.MinValue;
                    value.ServerTimestamp = DateTime.MinValue;
                    value.Value = null;
                    value.StatusCode = StatusCodes.BadUserAccessDenied;
                }
            }
        }
    }
}
