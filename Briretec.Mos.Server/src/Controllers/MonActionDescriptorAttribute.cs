using System;

namespace Briretec.Mos.Server.Controllers
{
    /// <summary>
    /// Marks a method to specify some of its traits.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonActionDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Whether or not this endpoint is a blocking endpoint and should not run in parallel with other blocking endpoints.
        /// </summary>
        public bool IsBlocking { get; set; } = true;
       
        /// <summary>
        /// Whether the endpoint has to be rejected when the state has been modified (changes in store.)
        /// </summary>
        public bool BadWhenHasChanges { get; set; } = true;
    }
}
