/*
 * Product names kept as public string constants.
 */
namespace Briretec.Mos.License
{
    public static class MonProducts
    {
        /// <summary>
        /// Const values get embedded in callers when those compile.
        /// </summary>
        public const string PRODUCT_MODBUS_CONNECTIVITY  = "Modbus Connectivity";
        public const string PRODUCT_SIEMENS_CONNECTIVITY = "Siemens Connectivity";
        public const string PRODUCT_MONGODB_CONNECTIVITY = "Mongo Connectivity";
    }
}
