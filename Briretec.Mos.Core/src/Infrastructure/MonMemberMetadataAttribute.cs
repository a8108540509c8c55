/*
 * Abstract base for member metadata attributes. Its one setting, UseInheritedMetadata, starts as
 * true and is only stored here. Any effect it has is decided by the code that reads the attribute,
 * such as the validation attributes that derive from it.
 */
using System;

namespace Briretec.Mos.Core.Infrastructure
{
    public abstract class MonMemberMetadataAttribute : Attribute
    {
        #region Окружение
        /***********************************************/

        private bool _useInheritedMetadata = true;

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public bool UseInheritedMetadata
        {
            get { return _useInheritedMetadata; }
            set { _useInheritedMetadata = value; }
        }

        /***********************************************/
        #endregion
    }
}
