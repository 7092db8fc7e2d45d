/*
 * Runs downloads as coroutines on a scene object and reports results through callbacks rather than
 * return values. File and image downloads write the fetched bytes to a local path and pass the
 * callbacks only the file-name part of that path. Asset-bundle downloads go through Unity's
 * versioned cache and hand back the loaded bundle. Instance is set by the first DownloadManager to
 * wake, and AssetBundleManager calls through it, so one must exist before that happens.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

public class DownloadManager : MonoBehaviour {
	
	#region Delegate
	
	public delegate void DownloadFileAction(string filename);
	public delegate void DownloadAssetBundleSuccessAction(string url, int version, AssetBundle assetBundle);
	public delegate void DownloadAssetBundleFailAction(string url, int version);
	
	#endregion

	private static DownloadManager _instance;
	public static DownloadManager Instance
	{ 
		get
		{
			return _instance;
		}
	}
		
	void Awake()
	{
		// Only the first instance is kept; later ones leave Instance unchanged.
		if (_instance == null)
		{
			_instance = this;
		}
	}
		
	public void DownloadFile(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
	{
        StartCoroutine(_DownloadFile(url, downloadPath, OnSuccess, OnFail));
	}

    IEnumerator _DownloadFile(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
        // For example, "cache/img/a.png" yields "a.png", which is the value both callbacks
        // receive.
        string filename = Path.GetFileName(downloadPath);

        WWW www = new WWW(url);
        yield return www;
        // Success needs all three conditions: no WWW error, non-null bytes and a successful write.
        // The && stops at the first failure, so nothing is written after an error.
        if (string.IsNullOrEmpty(www.error) == true && www.bytes != null && WriteAllBytes(downloadPath, www.bytes) == true)
        {
            OnSuccess(filename);
        } else
        {
            OnFail(filename);
        }
    }

    public void DownloadImage(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
        StartCoroutine(_DownloadImage(url, downloadPath, OnSuccess, OnFail));
    }

    IEnumerator _DownloadImage(string url, string downloadPath, DownloadFileAction OnSuccess, DownloadFileAction OnFail)
    {
        string filename = Path.GetFileName(downloadPath);

        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error) && www.bytes != null)
        {
            Texture2D texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);
            Destroy(texture);
            try
            {
                // Writes to downloadPath as given, without the directory creation that
                // WriteAllBytes does. Any exception becomes a fail callback.
                File.WriteAllBytes(downloadPath, www.bytes);
            }
            catch
            {
                OnFail(filename);
                yield break;
            }
            OnSuccess(filename);
        }
        else
        {
            OnFail(filename);
        }
    }

    public void DownloadAssetBundle(string url, int version, DownloadAssetBundleSuccessAction OnSuccess, DownloadAssetBundleFailAction OnFail)
	{
        StartCoroutine(_DownloadAssetBundle(url, version, OnSuccess, OnFail));
	}

    IEnumerator _DownloadAssetBundle(string url, int version, DownloadAssetBundleSuccessAction OnSuccess, DownloadAssetBundleFailAction OnFail)
    {
        // LoadFromCacheOrDownload needs the cache system to be ready, so the coroutine polls once
        // per frame.
        while (!Caching.ready)
            yield return null;

        // The same url and version reuse the disk-cached bundle, while a new version downloads
        // again. The WWW is disposed after the callback runs, so OnSuccess must take the bundle
        // during the call.
        using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
        {
            yield return www;
            if (www.error == null)
            {
                OnSuccess(url, version, www.assetBundle);
            }
            else
            {
                OnFail(url, version);
            }
        }
    }

	/// <summary>
	/// Returns false instead of throwing when the file write fails. Directory creation is outside
	/// the try, so its exceptions still propagate.
	/// </summary>
	bool WriteAllBytes(string path, byte[] bytes)
	{
		string dirPath = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(dirPath))
		{
			string dirFullPath = Ixtefen.FileUtils.GetFullPath(dirPath);
			if (!Directory.Exists(dirFullPath))
	        {
	            Directory.CreateDirectory(dirFullPath);
	        }
		}

		try
		{
			File.WriteAllBytes(Ixtefen.FileUtils.GetFullPath(path), bytes);	
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}
}
