using System;


namespace Briretec.Mos.License.Interaction2
{
    /// <summary>
    /// As a base class, it allows you to create a common request for interaction with the network license service.
    /// </summary>
    abstract public class MonWebApiRequest2
    {
        /// <summary>
        /// It is the maximum possible number of activation keys in a request (100).
        /// </summary>
        public const int MaxIdsPerRequest = 100;

        /// <summary>
        /// It has access to Activation of product ID keys. 1 key is a unit of the product feature of one license file.
        /// </summary>
        public MonActivationId[] Ids { get; }

        /// <summary>
        /// Licensee contact email.
        /// </summary>
        public MonEmailAddress Email { get; }

        /// <summary>
        /// Every derived request passes through these checks first, so any instance always holds
        /// non-null Ids of at most MaxIdsPerRequest entries and a non-null Email.
        /// </summary>
        protected MonWebApiRequest2(MonActivationId[] ids, MonEmailAddress email)
        {
            // Null ids are rejected before the length check, which would otherwise fail on a null
            // array with a NullReferenceException instead of an ArgumentNullException.
            if (ids == null)
                throw new ArgumentNullException(nameof(ids));

            // The limit is inclusive: 100 ids are accepted and 101 are rejected. An empty array
            // passes every check, so a request with zero keys can be built.
            if (ids.Length > MaxIdsPerRequest)
                throw new ArgumentException("Exceeded the number of activation keys in the request.");

            // Email is checked only after the id count, so when both are bad the caller sees the
            // ArgumentException for too many ids rather than the null email.
            if (email == null)
                throw new ArgumentNullException(nameof(email));

            // The array is stored by reference, not copied, so a caller that later changes its
            // elements also changes the ids this request sends.
            Ids = ids;
            Email = email;
        }
    }

    /// <summary>
    /// The request checks if the email address of the key owner is confirmed.
    /// </summary>
    public sealed class MonCheckEmailRequest2 : MonWebApiRequest2
    {
        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        /// <param name="ids"> It has access to Activation of product ID keys. 1 key is a unit of the product feature of one license file.
        /// </param>
        /// <param name="email"> Licensee contact email.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// - if <paramref name="ids"/> or <paramref name="email"/> is null.
        /// </exception>        
        /// <exception cref="System.ArgumentException">
        /// - if the number of <paramref name="ids"/> exceeds <see cref="MaxIdsPerRequest"/>.
        /// </exception>
        public MonCheckEmailRequest2(MonActivationId[] ids, MonEmailAddress email)
            : base(ids, email)
        {

        }
    }

    /// <summary>
    /// This request confirms the email address of the key owner with a verification code.
    /// </summary>
    public sealed class MonVerifyEmailRequest2 : MonWebApiRequest2
    {
        /// <summary>
        /// Verification code received by email.
        /// </summary>
        public string VerificationCode { get; }

        /// <summary>
        /// Creates an instance of the class.User has received the activation and is sent a request to verify your email address.
        /// </summary>
        /// <param name="ids"> It has access to Activation of product ID keys. 1 key is a unit of the product feature of one license file.
        /// </param>
        /// <param name="email"> Licensee contact email.
        /// </param>
        /// <param name="verificationCode"> 
        /// If the specified **email** belongs to the **ActivationId** key, the email is confirmed.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// - if <paramref name="ids"/> or <paramref name="email"/> or <paramref name="verificationCode"/> is null.
        /// </exception>        
        /// <exception cref="System.ArgumentException">
        /// - if the number of <paramref name="ids"/> exceeds <see cref="MaxIdsPerRequest"/>.
        /// </exception>
        public MonVerifyEmailRequest2(MonActivationId[] ids, MonEmailAddress email, string verificationCode)
            : base(ids, email)
        {
            // Runs after the base constructor, so bad ids or email are reported before a null
            // code. Only null is rejected; an empty code is accepted.
            if (verificationCode == null)
                throw new ArgumentNullException(nameof(verificationCode));

            // The code is stored exactly as given, with no trimming or case change.
            VerificationCode = verificationCode;
        }
    }

    /// <summary>
    /// Activates the required products.
    /// </summary>
    public sealed class MonActivationRequest2 : MonWebApiRequest2
    {
        /// <summary>
        /// Target device ID.
        /// </summary>
        public MonDeviceId DeviceId { get; }


        /// <summary>
        /// Whether the result should be returned as a response.
        /// </summary>
        public bool ReturnAsResponse { get; set; }

        /// <summary>
        /// Makes one activation request for up to 100 keys.
        /// </summary>
        /// <param name="ids"> It has access to Activation of product ID keys. 1 key is a unit of the product feature of one license file. </param>
        /// <param name="email"> Licensee contact email. </param>
        /// <param name="deviceId"> ID of the device to activate.</param>
        /// <exception cref="System.ArgumentNullException">
        /// - if <paramref name="ids"/> or <paramref name="email"/> is null.
        /// </exception>        
        /// <exception cref="System.ArgumentException">
        /// - if the number of <paramref name="ids"/> exceeds <see cref="MaxIdsPerRequest"/>.
        /// </exception>        
        public MonActivationRequest2(MonActivationId[] ids, MonEmailAddress email, MonDeviceId deviceId)
            : base(ids, email)
        {
            // Unlike ids and email, deviceId is never checked, so a null device ID passes the
            // constructor and is stored as is.
            DeviceId = deviceId;
        }
    }

}
