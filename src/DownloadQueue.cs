using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements a queue of downloaded files.
/// </summary>
public class DownloadQueue
{
    /// <summary>
    /// Called when a download has started.
    /// Param 1: WWW downloading.
    /// </summary>
    public event Action<WWW> OnDownloadStarted
    {
        // Downloads one URL at a time and advances only when ProcessDownloads is called.
        add { onDownloadStarted += value; }
        remove { onDownloadStarted -= value; }
    }

    /// <summary>
    /// Called when a download has completed.
    /// Param 1: WWW downloaded.
    /// </summary>
    public event Action<WWW> OnDownloadCompleted
    {
        add { onDownloadCompleted += value; }
        remove { onDownloadCompleted -= value; }
    }

    /// <summary>
    /// Called when all downloads are completed.
    /// </summary>
    public event Action OnAllDownloadsCompleted
    {
        add { onAllDownloadsCompleted += value; }
        remove { onAllDownloadsCompleted -= value; }
    }

    /// <summary>
    /// Called when an error occurs during a download.
    /// Param 1: WWW downloaded.
    /// </summary>
    public event Action<WWW> OnDownloadError
    {
        add { onDownloadError += value; }
        remove { onDownloadError -= value; }
    }

    private Action<WWW> onDownloadStarted;
    private Action<WWW> onDownloadCompleted;
    private Action<WWW> onDownloadError;
    private Action onAllDownloadsCompleted;

    private Queue<string> downloadQueue = new Queue<string>();
    private WWW currentDownload;

    /// <summary>
    /// Passed as the cache version, so raising it makes cached files of lower versions download
    /// again.
    /// </summary>
    private int downloadVersion;

    /// <summary>
    /// Progress of current download.
    /// Does not include previous downloads.
    /// </summary>
    public float CurrentDownloadProgress
    {
        get
        {
            float progress = 0;

            if (currentDownload != null)
            {
                // Covers only the active item and is 0 while idle.
                progress = currentDownload.progress;
            }

            return (progress);
        }
    }

    /// <summary>
    /// Current version of downloads.
    /// Old cached versions will be skipped if version is newer.
    /// </summary>
    public int DownloadVersion
    {
        get
        {
            return (downloadVersion);
        }
        set
        {
            downloadVersion = value;
        }
    }

    /// <summary>
    /// Whether this queue is still downloading.
    /// </summary>
    public bool IsBusy
    {
        get
        {
            // True while an item is in flight or still waiting.
            return (currentDownload != null || downloadQueue.Count > 0);
        }
    }

    //------------------
    // Public methods
    //------------------

    /// <summary>
    /// Add items to download queue.
    /// </summary>
    /// <param name="items">List of urls to download and cache from.</param>
    public void PopulateQueue(string[] items)
    {
        foreach (string item in items)
        {
            downloadQueue.Enqueue(item);
        }
    }

    /// <summary>
    /// Add single item to the queue.
    /// </summary>
    /// <param name="item">Url to download and cache from.</param>
    public void PopulateQueue(string item)
    {
        downloadQueue.Enqueue(item);
    }

    /// <summary>
    /// Clear and stop all downloads.
    /// </summary>
    public void Clear()
    {
        if (currentDownload != null)
        {
            // Disposing stops the active WWW before the queue is emptied.
            currentDownload.Dispose();
            currentDownload = null;
        }

        downloadQueue.Clear();
    }

    /// <summary>
    /// Process queued up downloads. Should be called manually from Update.
    /// </summary>
    public void ProcessDownloads()
    {
        // start next download if we're not already downloading
        if (currentDownload == null && downloadQueue.Count > 0)
        {
            // At most one download starts per call.
            string item = downloadQueue.Dequeue();

            // try to download asset. this will catch already downloaded assets from cache.
            currentDownload = WWW.LoadFromCacheOrDownload(item, downloadVersion);
            onDownloadStarted?.Invoke(currentDownload);
        }

        // handle download error: the rest of the queue is dropped, as the content can't play without this file
        if (currentDownload != null && !string.IsNullOrEmpty(currentDownload.error))
        {
            onDownloadError?.Invoke(currentDownload);

            // Clear nulls currentDownload, so the completion check below is skipped for the failed
            // item.
            Clear();
        }

        // handle download completion.
        if (currentDownload != null && currentDownload.isDone)
        {
            // Listeners must read the WWW inside the handler because it is disposed right after.
            onDownloadCompleted?.Invoke(currentDownload);

            currentDownload.Dispose();
            currentDownload = null;

            // fire completion event on final item 
            if (downloadQueue.Count == 0)
            {
                // Fires whenever the queue is empty after a completion. Items enqueued later start
                // a new round and fire it again.
                onAllDownloadsCompleted?.Invoke();
            }
        }
    }
}
