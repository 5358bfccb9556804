// Stand-in for UnityGameFramework's resource component, written for this project: LoadAsset answers on a later frame, one asset a frame, from the asset store (text assets as their text).
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Resource;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class ResourceComponent : GameFrameworkComponent
    {
        private sealed class LoadRequest
        {
            internal string AssetName;
            internal LoadAssetCallbacks Callbacks;
            internal object UserData;
            internal int Frame;
        }

        private readonly List<LoadRequest> m_Requests = new List<LoadRequest>();

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks)
        {
            LoadAsset(assetName, loadAssetCallbacks, null);
        }

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks, object userData)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                throw new GameFrameworkException("Asset name is invalid.");
            }
            if (loadAssetCallbacks == null)
            {
                throw new GameFrameworkException("Load asset callbacks is invalid.");
            }
            m_Requests.Add(new LoadRequest { AssetName = assetName, Callbacks = loadAssetCallbacks, UserData = userData, Frame = Time.frameCount });
        }

        internal static object LoadNow(string assetName)
        {
            // .txt and .bytes assets come back as AssetStore.LoadText's result, not as the
            // TextAsset that Game Framework would pass to the callback.
            if (assetName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) || assetName.EndsWith(".bytes", StringComparison.OrdinalIgnoreCase))
            {
                return AssetStore.LoadText(assetName);
            }
            UnityEngine.Object asset = AssetStore.Load(assetName);
            return asset == null ? null : asset;
        }

        private void Update()
        {
            // The loader reads one asset a frame, in the order they were asked for.
            LoadRequest request = m_Requests.Find(r => r.Frame < Time.frameCount);
            if (request == null)
            {
                return;
            }
            m_Requests.Remove(request);
            object asset = LoadNow(request.AssetName);
            float duration = (Time.frameCount - request.Frame) * Engine.FrameTime;
            if (asset != null)
            {
                request.Callbacks.LoadAssetSuccessCallback(request.AssetName, asset, duration, request.UserData);
            }
            else if (request.Callbacks.LoadAssetFailureCallback != null)
            {
                request.Callbacks.LoadAssetFailureCallback(request.AssetName, LoadResourceStatus.NotExist, string.Format("Can not load asset '{0}'.", request.AssetName), request.UserData);
            }
        }
    }
}
