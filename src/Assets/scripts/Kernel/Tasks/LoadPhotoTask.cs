/*
 * Loads a Texture2D for an ImageData. A remote image comes from a local store when present;
 * otherwise it is downloaded as bytes, decoded and optionally saved. A local image is decoded
 * straight from its file path. Failure paths that set a result use the error texture, while the
 * no-connection texture serves as the default result. The store lookup, store load, request URL
 * and save step are virtual hooks, so a subclass can run the same flow against another image
 * variant and endpoint.
 */
using System;
using System.Collections;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Assets.scripts.Kernel.Products;
using static Defaults;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public class LoadPhotoTask : InternetTask<Texture2D>
    {
        private readonly Texture2D _errorTexture;
        private readonly ImageData _imageData;
        private readonly Texture2D _noConnectionTexture;


        public LoadPhotoTask(ImageData imageData, Texture2D errorTexture = null, Texture2D noConnectionTexture = null)
        {
            if (imageData == null)
                throw new ArgumentNullException("imageData");

            _imageData = imageData;
            // Null arguments fall back to the shared textures from Defaults' Textures.
            _errorTexture = errorTexture ?? Textures.ErrorTexture;
            _noConnectionTexture = noConnectionTexture ?? Textures.NoConnectionTexture;
            // Saving after a download is on by default, and a subclass may switch it off in its
            // own constructor.
            CacheAfterLoading = true;
            AllowsOffline = true;
        }


        protected bool CacheAfterLoading { get; set; }


        protected override Texture2D GetDefaultResult()
        {
            return _noConnectionTexture;
        }


        protected override IEnumerator Execute(JigsawBehaviour behaviour)
        {
            SignalStart();

            var remoteImageData = _imageData as RemoteImageData;
            if (remoteImageData != null)
            {
                if (IsPhotoCached(remoteImageData)) // Check if it's cached. We don't need an internet access to this.
                {
                    Result = LoadCachedPhoto(remoteImageData);
                }
                else
                {
                    HttpAsyncClient client =
                        NetworkAdapter.CreatePuzzleServiceConnection(BuildRequestUri(remoteImageData), RequestGroup);
                    // Yielding the nested coroutine suspends this one until the Get request ends.
                    // The binary content type makes client.Result a byte array.
                    yield return behaviour.StartCoroutine(client.Get(new HttpAsyncClient.BinaryContentType()));

                    // Only Completed, Timeout and Error are handled, and any other state leaves
                    // Result as it was. A timeout sets the error texture without signalling an
                    // error.
                    if (client.State.State == HttpAsyncClient.RequestState.Completed)
                    {
                        var image = client.Result as byte[];
                        if (image != null)
                        {
                            try
                            {
                                // Decoding runs before saving, so bytes that fail to decode are
                                // never stored. An exception from CachePhoto also lands in the
                                // catch and replaces the decoded texture with the error texture.
                                Result = image.LoadTexture();
                                if (CacheAfterLoading)
                                    CachePhoto(remoteImageData, image);
                            }
                            catch (Exception exception) // If bytes corrupted, convert failed.
                            {
                                Result = _errorTexture; // Recover texture.
                                SignalError(exception); // Display message.
                            }
                        }
                        else
                            // If nothing downloaded, this can't be happen, but we handle it.
                            Result = _errorTexture;
                    }
                    else if (client.State.State == HttpAsyncClient.RequestState.Timeout)
                        Result = _errorTexture; // Recover texture.
                    else if (client.State.State == HttpAsyncClient.RequestState.Error)
                    {
                        Result = _errorTexture; // Recover texture.

                        // Wrapping the failure as FailedInternetConnectionException keeps
                        // TaskBase.Report from sending it to the error logger.
                        System.Exception exception = client.State.Error;
                        SignalError(exception != null
                            ? new FailedInternetConnectionException(exception.Message, exception)
                            : new FailedInternetConnectionException("Unknown reason"));
                    }
                }
            }

            // Local file.
            var localImageData = _imageData as LocalImageData;
            // An ImageData that is neither remote nor local leaves Result unchanged.
            if (localImageData != null)
                try
                {
                    Result = localImageData.FilePath.LoadTexture();
                }
                catch (Exception exception) // If bytes corrupted, convert failed.
                {
                    Result = _errorTexture; // Recover texture.
                    SignalError(exception); // Display message.
                }

            SignalEnd();
        }


        /// <summary>
        /// The base hooks work with the original image through ImagesManager.Current and request
        /// the image URL for the same Id.
        /// </summary>
        protected virtual bool IsPhotoCached(RemoteImageData remoteImageData)
        {
            return ImagesManager.Current.IsOriginCached(remoteImageData.Id);
        }


        protected virtual Texture2D LoadCachedPhoto(RemoteImageData remoteImageData)
        {
            return ImagesManager.Current.LoadOrigin(remoteImageData.Id);
        }


        protected virtual string BuildRequestUri(RemoteImageData remoteImageData)
        {
            return PuzzleServiceEndpoint.GetImageUrl(remoteImageData.Id);
        }


        protected virtual void CachePhoto(RemoteImageData remoteImageData, byte[] image)
        {
            ImagesManager.Current.SaveOrigin(remoteImageData, image);
        }
    }
}
