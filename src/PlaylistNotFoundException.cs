/*
 * Exception for missing or unloadable playlists, plus the two download-state codes passed to
 * listeners.
 */
using UnityEngine;
using System;

public class PlaylistNotFoundException : Exception
{
    public PlaylistNotFoundException(string message) : base(message)
    {

    }
}

public class PlaylistDownloadState
{
    public const int DOWNLOADING = 0;
    public const int EXTRACTING = 1;
}
