using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caches loaded assets by path so each Resources path is loaded once until UnloadAsset.
/// </summary>
public sealed class ResourceManager : MonoSingleton<ResourceManager>
{

    private Dictionary<string,UnityEngine.Object> _loadeds = new Dictionary<string , UnityEngine.Object>();

    private List<string> _loadings = new List<string>();

    public T Load<T>( string path)  where T : UnityEngine.Object
    {
        // The path is the cache key regardless of T, so asking for the same path with another type
        // yields null from the cast.
        if (_loadeds.ContainsKey(path))
        {
            return _loadeds[path] as T;
        }

        T asset = Resources.Load<T>(path);
        if (asset != null)
        {
            // Failed loads aren't cached, so a bad path is retried and logged on every call.
            _loadeds.Add(path,asset);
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
            // Load already logged this failure, so a missing asset is reported twice.
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return gameObject;
    }
    public AudioClip LoadAudioClip( string assetName)
    {
        string path = "Sound/" + assetName;
        AudioClip gameObject = Load<AudioClip>(path);

        if (gameObject == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return gameObject;
    }

    public Sprite LoadSprite(string assetName)
    {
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
        Texture sprite = Load<Texture>(path);


        if (sprite == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return sprite;
    }


    public TextAsset LoadBytes( string assetName)
    {
        string path = "Config/" + assetName;
        TextAsset sprite = Load<TextAsset>(path);


        if (sprite == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return sprite;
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
        Font sprite = Load<Font>(path);

        if (sprite == null)
        {
            Debug.LogError(path + " asset == null pls check the path");
            return null;
        }

        return sprite;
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
        // With a null callback a cached path falls through and is loaded again, and StartLoad then
        // calls the null callback.
        if (_loadeds.ContainsKey(path) && endcall != null)
        {
            endcall(_loadeds[path] as T);
            return;
        }
        // A second request for a path already loading returns without queuing its callback, so
        // that callback never runs.
        if (_loadings.Contains(path))
        {
            return;
        }
        _loadings.Add(path);
        StartCoroutine(StartLoad<T>(path,endcall));
    }

    public IEnumerator StartLoad<T>(string path, Action<T> endcall) where T :UnityEngine.Object
    {
        ResourceRequest loader = Resources.LoadAsync<T>(path);
        yield return loader;
        _loadings.Remove(path);

        if (loader.asset == null)
        {
            // Callers get null on failure and must handle it.
            endcall(null);
            Debug.LogError(path + " asset == null pls check the path");
            yield break;
        }
        // The callback runs before the asset is cached; if it throws, the asset is not cached.
        endcall(loader.asset as T);
        // Add throws if the path was cached meanwhile by a synchronous Load.
        _loadeds.Add(path, loader.asset);

    }

    public void UnloadAsset( string path)
    {
        if (_loadeds.ContainsKey(path))
        {
            // Resources.UnloadAsset works only on non-GameObject assets; passing a prefab throws.
            Resources.UnloadAsset(_loadeds[path]);
            _loadeds.Remove(path);
        }
    }



}
