namespace CytaVex.Users
{
    /// <summary>
    /// The verdict on a prospective password, with the reason it was
    /// refused.
    /// </summary>
    public enum PasswordVerdict
    {
        /// <summary>
        /// Ok is the only accepting value; every other member names a reason for refusal.
        /// </summary>
        Ok,
        TooShort,
        TooLong,
        SameAsUserName,
        KnownDefault,
        Unchanged
    }
}
