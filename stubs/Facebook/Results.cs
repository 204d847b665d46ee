// Stand-in for the Facebook SDK's (Facebook.Unity) result types and delegates: IResult, IGraphResult, ILoginResult,
// IAppRequestResult, IShareResult, FacebookDelegate<T>, InitDelegate, HideUnityDelegate.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public interface IResult
    {
        /// <summary>The error message, or null when the call succeeded.</summary>
        string Error { get; }

        /// <summary>The answer as JSON text.</summary>
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    internal class Result : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
    {
        private readonly string m_Error;
        private readonly string m_RawResult;

        internal Result(string error, string rawResult)
        {
            m_Error = error;
            m_RawResult = rawResult;
        }

        public string Error
        {
            get { return m_Error; }
        }

        public string RawResult
        {
            get { return m_RawResult; }
        }
    }
}
