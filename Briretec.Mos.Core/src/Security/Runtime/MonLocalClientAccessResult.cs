namespace Briretec.Mos.Core.Security.Runtime
{
    /// <summary>
    /// Three outcomes, so a missing decision can be told apart from an explicit denial. Accept is
    /// zero, so a default value reads as Accept.
    /// </summary>
    public enum MonLocalClientAccessResult
    {
        /// <summary>
        /// Ο χρήστης είναι αποδεκτός και μπορεί να έχει πρόσβαση
        /// </summary>
        Accept,

        /// <summary>
        /// Ο χρήστης απορρίπτεται ρητά και δεν μπορεί να έχει ποτέ πρόσβαση πέραν
        /// αν αλλάξουν οι ρύθμισεις access
        /// </summary>
        Denied,

        /// <summary>
        /// Ο χρήστης δεν λαμβάνει κάποια απόφαση
        /// </summary>
        Undefined
    }
}
