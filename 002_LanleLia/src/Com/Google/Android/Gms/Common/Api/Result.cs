namespace Com.Google.Android.Gms.Common.Api
{
    // This stubbed type required for compiled C# types referring to real android bindings.
    /// <summary>
    /// Android Result callback interface.
    /// </summary>
    public interface  Result
    {
        /// <summary>
        /// Any type used with ResultCallback must expose its Status through this.
        /// </summary>
        Status getStatus();
    }
}
