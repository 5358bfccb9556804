// Stand-in for Game Framework's asset loading callback types, written for this project.
namespace GameFramework.Resource
{
    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);

    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);

    /// <summary>
    /// Only two values here, while Game Framework's enum also has failure states such as NotReady
    /// and DependencyError.
    /// </summary>
    public enum LoadResourceStatus
    {
        Success = 0,
        NotExist
    }

    public sealed class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback)
        {
            if (loadAssetSuccessCallback == null)
            {
                throw new GameFrameworkException("Load asset success callback is invalid.");
            }
            LoadAssetSuccessCallback = loadAssetSuccessCallback;
            LoadAssetFailureCallback = loadAssetFailureCallback;
        }

        internal LoadAssetSuccessCallback LoadAssetSuccessCallback
        {
            get;
        }

        internal LoadAssetFailureCallback LoadAssetFailureCallback
        {
            get;
        }
    }
}
