using Com.Google.Android.Gms.Common.Api;

// This stubbed type required for compiled C# types referring to real android bindings.
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Android ResultCallback  interface.
    /// </summary>
    public interface ResultCallback<R> where R: Result
    {
        /// <summary>
        /// R is constrained to Result, so the received object always offers getStatus.
        /// </summary>
        void onResult(R result);
    }
}
