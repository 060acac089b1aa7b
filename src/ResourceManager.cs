/*
 * Loads assets from Resources and caches them by path. Load returns the cached asset when its type
 * matches and otherwise loads and caches it. The Load helpers only prepend a folder such as
 * Prefabs/UI/, Sound/ or Image/ and log when nothing is found. LoadAsync, StartLoad and WaitLoad
 * form the coroutine path: they share _loadeds with Load and use _loadings so that LoadAsync
 * starts at most one Resources.LoadAsync per path at a time. UnloadAsset drops an entry from the
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class ResourceManager : MonoSingleton<ResourceManager>
{

    /// <summary>
    /// Holds only assets that loaded; a failed load leaves no entry, so the next request tries
    /// Resources again.
    /// </summary>
    private Dictionary<string,UnityEngine.Object> _loadeds = new Dictionary<string , UnityEngine.Object>();

    /// <summary>
    /// Paths whose asynchronous load was started by LoadAsync and has not finished yet.
    /// </summary>
    private List<string> _loadings = new List<string>();

    public T Load<T>( string path)  where T : UnityEngine.Object
    {
        // The path is the cache key regardless of T; an asset of another type cached there is
        // loaded again as T and replaces it.
        if (_loadeds.ContainsKey(path) && _loadeds[path] is T)
        {
            return _loadeds[path] as T;
        }

        T asset = Resources.Load<T>(path);
        if (asset != null)
        {
            // The asset is cached under the full path, including any folder prefix added by the
            // helpers below.
            _loadeds[path] = asset;
        }
        else
        {
            Debug.LogError( path + " asset == null pls check the path");
        }
        return asset;

    }

    public GameObject LoadUI( string assetName)
    {
        string path = "Prefabs/UI/" + assetName;
        GameObject gameObject = Load<GameObject>(path);

        if (gameObject == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return gameObject;
    }
    public AudioClip LoadAudioClip( string assetName)
    {
        string path = "Sound/" + assetName;
        AudioClip clip = Load<AudioClip>(path);

        if (clip == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return clip;
    }

    public Sprite LoadSprite(string assetName)
    {
        // Sprites and textures share the Image/ folder, so asking for the same name as both types
        // makes each call replace the other's cache entry.
        string path = "Image/" + assetName;
        Sprite sprite = Load<Sprite> (path);


        if (sprite == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return sprite;
    }
    public Texture LoadTexture(string assetName)
    {
        string path = "Image/" + assetName;
        Texture texture = Load<Texture>(path);


        if (texture == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return texture;
    }


    public TextAsset LoadBytes( string assetName)
    {
        string path = "Config/" + assetName;
        TextAsset textAsset = Load<TextAsset>(path);


        if (textAsset == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return textAsset;
    }

    public GameObject LoadEffectObj( string assetName)
    {
        string path = "Effect/" + assetName;
        GameObject gameObject = Load<GameObject>(path);

        if (gameObject == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return gameObject;
    }


    public Font LoadFont( string assetName)
    {
        string path = "Font/" + assetName;
        Font font = Load<Font>(path);

        if (font == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return font;
    }

    public AnimationClip LoadAnimationClip(string assetName)
    {
        string path = "Animator/" + assetName;
        AnimationClip animationClip = Load<AnimationClip>(path);

        if (animationClip == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return animationClip;
    }

    public void LoadAsync<T>(string path, Action<T> endcall) where T : UnityEngine.Object
    {
        // A null callback only loads the path into the cache.
        if (_loadeds.ContainsKey(path))
        {
            // The callback runs at once, inside this call; a cached entry of another type arrives
            // as null through the as cast.
            if (endcall != null) endcall(_loadeds[path] as T);
            return;
        }
        // A second request for a path already loading waits for that load and then gets its
        // asset from the cache.
        if (_loadings.Contains(path))
        {
            StartCoroutine(WaitLoad<T>(path, endcall));
            return;
        }
        _loadings.Add(path);
        StartCoroutine(StartLoad<T>(path,endcall));
    }

    public IEnumerator StartLoad<T>(string path, Action<T> endcall) where T :UnityEngine.Object
    {
        ResourceRequest loader = Resources.LoadAsync<T>(path);
        yield return loader;
        // The path leaves _loadings before the callback and the cache write, which finish in this
        // same step, so waiters that resume on a later frame find the asset cached.
        _loadings.Remove(path);

        if (loader.asset == null)
        {
            // On failure the caller gets null and nothing is cached, so a waiting request starts a
            // fresh load when WaitLoad calls LoadAsync again.
            if (endcall != null) endcall(null);
            Debug.LogError(path + " asset == null pls check the path");
            yield break;
        }
        if (endcall != null) endcall(loader.asset as T);
        // A synchronous Load may have cached the path meanwhile; the entry is the same asset.
        _loadeds[path] = loader.asset;

    }

    IEnumerator WaitLoad<T>(string path, Action<T> endcall) where T : UnityEngine.Object
    {
        // Polls once per frame until the load for this path ends.
        while (_loadings.Contains(path))
        {
            yield return null;
        }
        LoadAsync<T>(path, endcall);
    }

    public void UnloadAsset( string path)
    {
        // An unknown path is ignored.
        if (_loadeds.ContainsKey(path))
        {
            // Resources.UnloadAsset works only on non-GameObject assets; a prefab is only dropped
            // from the cache.
            if (!(_loadeds[path] is GameObject)) Resources.UnloadAsset(_loadeds[path]);
            _loadeds.Remove(path);
        }
    }



}
