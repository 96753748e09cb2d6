/*
 * Produces the array of photo packs, keeping a copy of the service's pack-info JSON in a file and
 * reusing it while a hash from the service still matches the Hash stored inside that copy. With a
 * connection, Execute fetches the hash first and downloads the full info only when the cache is
 * missing, unreadable or out of date, then writes the raw downloaded text back to the file.
 * Offline, and as the default result, the packs come from the cached file alone, or null if there
 * is none. Parse errors are signalled and treated like an absent cache.
 */
using System.Collections;
using System.IO;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    /// <summary>
    ///     Load photo packs info.
    /// </summary>
    public class LoadPhotoPacksInfoTask : InternetTask<PhotoPack[]>
    {
        /// <summary>
        /// Name of the cache file, which CachedFilePath places under
        /// Application.persistentDataPath.
        /// </summary>
        private const string CachedFileName = "_CachedPhotoInfos.json";


        public LoadPhotoPacksInfoTask()
        {
            AllowsOffline = true;
        }


        /// <summary>
        /// Reads the cached JSON and returns its Packs. A missing file, empty text or unparsable
        /// JSON gives null, and a read error is signalled before null is returned.
        /// </summary>
        protected override PhotoPack[] GetDefaultResult()
        {
            try
            {
                string json = Uncache();
                CachedPhotoPacks infos = string.IsNullOrEmpty(json) ? null : DeserializeCachedInfos(json);
                return infos != null ? infos.Packs : null;
            }
            catch (System.Exception exception)
            {
                SignalError(exception);
                return null;
            }
        }


        protected override IEnumerator Execute(JigsawBehaviour behaviour)
        {
            SignalStart();

            // Offline, the result comes only from the cache through GetDefaultResult, and no
            // request is made.
            if (HasInternetConnection())
            {
                // Check whether cached valid or not.
                WWW hashConnection = NetworkAdapter.GetFromPuzzleService(PuzzleServiceEndpoint.GetPackInfosHashUrl());
                yield return hashConnection;

                if (NetworkAdapter.IsSuccess(hashConnection))
                {
                    bool mustReload = false;
                    // The hash endpoint returns a JSON string literal, so it is deserialized
                    // rather than used as raw text; a malformed one ends the load on the default
                    // result, as a failed request does.
                    string hash;
                    try
                    {
                        hash = JsonConvert.DeserializeObject<string>(hashConnection.text);
                    }
                    catch (System.Exception exception)
                    {
                        LoadFailed(exception);
                        SignalEnd();
                        yield break;
                    }

                    // The hashes are compared with ordinal string.Equals. For example, a cached
                    // Hash "a1" against a served "a2" forces a reload, and a cache that fails to
                    // parse yields null and forces one too.
                    string cachedJsonInfos = Uncache();
                    if (string.IsNullOrEmpty(cachedJsonInfos))
                        // have not cache, have to reload.
                        mustReload = true;
                    else
                    {
                        // Since the cache file exists, use it.
                        CachedPhotoPacks cachedInfos = DeserializeCachedInfos(cachedJsonInfos);

                        // The cached file invalid, should reload.
                        if (cachedInfos == null || !string.Equals(cachedInfos.Hash, hash))
                            mustReload = true;

                        if (!mustReload)
                            // The cached file is valid, just use it.
                            Result = cachedInfos.Packs;
                    }

                    if (mustReload)
                    {
                        // Load from server and cache it.
                        WWW packInfosConnection =
                            NetworkAdapter.GetFromPuzzleService(PuzzleServiceEndpoint.GetPackInfosUrl());
                        yield return packInfosConnection;

                        if (NetworkAdapter.IsSuccess(packInfosConnection))
                        {
                            string jsonInfos = packInfosConnection.text;
                            // The downloaded text is read in the same Hash-plus-Packs shape as the
                            // cache, so the file written below carries the hash that the next run
                            // compares against.
                            CachedPhotoPacks infos = DeserializeCachedInfos(packInfosConnection.text);
                            Result = infos != null ? infos.Packs : null;

                            // A failed write is only signalled, and the packs already set in
                            // Result are kept.
                            try
                            {
                                // Cache downloaded result.
                                Cache(jsonInfos);
                            }
                            catch (System.Exception cacheException)
                            {
                                SignalError(cacheException);
                            }
                        }
                        else
                        {
                            LoadFailed(packInfosConnection.error);
                        }
                    }
                }
                else
                {
                    LoadFailed(hashConnection.error);
                }
            }
            else
            {
                Result = GetDefaultResult();
            }

            SignalEnd();
        }


        /// <summary>
        /// Returns null instead of throwing, after signalling the error, so callers treat bad JSON
        /// the same as a missing cache.
        /// </summary>
        private CachedPhotoPacks DeserializeCachedInfos(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<CachedPhotoPacks>(json);
            }
            catch (System.Exception exception)
            {
                SignalError(exception);
                return null;
            }
        }


        private void Cache(string json)
        {
            File.WriteAllText(CachedFilePath, json);
        }


        private string Uncache()
        {
            // Gives null when the file does not exist. Read errors propagate to the caller.
            return File.Exists(CachedFilePath) ? File.ReadAllText(CachedFilePath) : null;
        }

        /// <summary>
        /// Virtual so a subclass can move the cache elsewhere. Both Cache and Uncache go through
        /// it.
        /// </summary>
        protected virtual string CachedFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, CachedFileName); }
        }

        /// <summary>
        /// Shape shared by the service response and the cache file. Hash is compared against the
        /// hash endpoint, and Packs becomes the result.
        /// </summary>
        private class CachedPhotoPacks
        {
            public string Hash { get; set; }

            public PhotoPack[] Packs { get; set; }
        }
    }
}
