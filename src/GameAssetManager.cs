/*
 * Loads the game's asset bundles and theme bundles in Unity and records the highest version seen
 * for each bundle name in a persisted cache. Awake loads that cache and copies a newer bundled
 * theme out of Resources. It then chooses the current theme, falling back to Classic when the
 * rules fail, and starts fetching the remote theme version table. StartDownloading fetches the
 * gametable bundle, and LoadGameTables and OnLoadBundleVersion then start one WWWWithTimeOut
 * coroutine per bundle. Each counted coroutine holds mAssetLoadingCounter up until it ends, and
 * Update switches the state to Done once the counter returns to zero. After Done, LoadAsset
 * resolves paths through the asset map into the loaded bundles; before Done, it loads from
 * Resources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using CitrusFramework;

/// <summary>
/// Keeps itself alive across scene loads through DontDestroyOnLoad in Awake, so the bundle
/// dictionaries and the state machine outlive scene changes.
/// </summary>
public class GameAssetManager : Singleton<GameAssetManager>  
{
	/// <summary>
	/// Moves from None to VersionMapLoaded in StartDownloading, then to BundleTableLoaded in
	/// OnLoadBundleVersion, then to Done in Update.
	/// </summary>
	public enum BundleLoadingState
	{
		None,
		VersionMapLoaded,
		BundleTableLoaded,
		Done,
		Count
    }
	
    /// <summary>
    /// Keys are "theme/&lt;lowercase name&gt;", bundle names from the bundle table, and "bundleId".
    /// A name that was never recorded reads as -1.
    /// </summary>
    private UserCacheData cacheData;
    public const string CurrentBundleTheme = "Catcat";
    public const string ThemeStartTime = "2017-12-25";
    public const string ThemeEndTime = "2018-1-2";

    /// <summary>
    /// In Awake, a current theme whose cached version is below this falls back to Classic. Because
    /// uncached names read as -1, a theme that was never cached always falls back.
    /// </summary>
    public const int RequiredBundleVersion = 100;
    public const int NewThemeId = 3;
    /// <summary>
    /// Length of a theme trial, added to the stored trial timestamp in Awake.
    /// </summary>
    public const int ThemeTrialHours = 1;
    [HideInInspector]
    public bool bInThemeTime = false;

    /// <summary>
    /// Chooses the streaming-assets path instead of the network for later WWWWithTimeOut calls. It
    /// becomes true when the remote gametable load fails, or when the local GameBundleTable.txt
    /// matches the remote bundle id.
    /// </summary>
    private bool bLocalLoad = false;
    /// <summary>
    /// Each WWWWithTimeOut call with needFinish set adds one here at its start and removes one at
    /// its end. Update waits for zero before declaring Done.
    /// </summary>
    private int mAssetLoadingCounter = 0;
	protected BundleLoadingState BundleState = BundleLoadingState.None;
	public enum SceneType
	{
		MainMenu,
		PuzzleGame,
        Kitchen,
        Pet,
        ChapterInfo,
        Bag,
        Quest,
        Friend
	}

    /// <summary>
    /// Seconds, one hour, allowed for a theme bundle or the theme table to finish downloading.
    /// </summary>
    const float ThemeDownloadTimeout = 3600f;
	
    /// <summary>
    /// StartDownloading appends the bundle version to this base as a further path segment.
    /// </summary>
    private string Url = "https://kepler-update.example:8443/kepler/KeplerLiteLiveUpdate";
    private string ThemeBaseUrl = "https://kepler-update.example:8443/kepler/KeplerLiteLiveUpdate/v3";

    /// <summary>
    /// Stays "0" until the bundle table is parsed. GetBundleId() parses it as an int.
    /// </summary>
    private string mBundleId = "0";
    private string mBundleVertion = "0";

    /// <summary>
    /// With version "12", id "5" and A/B test id 1, this returns "12.5.1".
    /// </summary>
    public string GetBundleVersionAndId()
    {
        return mBundleVertion + "." + mBundleId + '.' + UserStatusManager.Instance.GetABTestId();
    }

    public int GetBundleId()
    {
        // int.Parse throws when the stored id is not an integer string.
        return int.Parse(mBundleId);
    }

	/// <summary>
	/// Holds requests registered only while the state is BundleTableLoaded and the load is counted.
	/// GetBundleLoadingRate reads them, and Update disposes and clears them at Done.
	/// </summary>
	protected List<WWW> mBundleLoadingThread = new List<WWW>();
    /// <summary>
    /// Bundle loads are keyed by name with everything from the first '.' removed. Themes are keyed
    /// as "theme/&lt;lowercase name&gt;".
    /// </summary>
    private Dictionary<string, AssetBundle> mAssetBundleDic = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Maps a lowercase asset path to a bundle name. It is replaced wholesale by the GameAssetTable
    /// JSON in LoadGameTables.
    /// </summary>
    private Dictionary<string, object> mAssetMap = new Dictionary<string, object>();

    /// <summary>
    /// Averages the progress of the registered requests. With two requests at 0.5 and 1.0, it
    /// returns 0.75. A request that times out is removed from the list, so the divisor can shrink.
    /// </summary>
    public float GetBundleLoadingRate()
    {
		if (this.BundleState == BundleLoadingState.Done)
			return 1.0f;
        if (this.BundleState != BundleLoadingState.BundleTableLoaded ||
			this.mBundleLoadingThread.Count == 0)
        {
            return 0f;
        }
		float progress = 0;
		foreach (WWW www in this.mBundleLoadingThread)
		{
			progress += www.progress;
		}
		return progress / this.mBundleLoadingThread.Count;
    }

    /// <summary>
    /// Seconds allowed per load attempt before WWWWithTimeOut gives that attempt up.
    /// </summary>
    int LoadBundleTimeOut = 5;

    /// <summary>
    /// Order matters: the cache must be loaded before any version lookup, and the bundled theme
    /// copy must run before the current theme's version is read.
    /// </summary>
    protected void Awake()
    {
        cacheData = new UserCacheData();
        cacheData.Load();

        DontDestroyOnLoad(gameObject);

        {
            // Keeps the stored app version in step with the running build.
            string LocalAppVersion = UserStatusManager.Instance.GetVersion();
            if (LocalAppVersion != Application.version)
            {
                UserStatusManager.Instance.SetVersion(Application.version);
            }
        }

        {
            // Reads as -1 on a first run, so any bundled version of 0 or more triggers the copy
            // below.
            int MaxCachedThemeVersion = cacheData.GetMaxVersionNumber("theme/" + CurrentBundleTheme.ToLower());
            string BundledThemeVersionPath = "AssetBundles/themeversion";

            int BundledThemeVersion = int.Parse(Resources.Load<TextAsset>(BundledThemeVersionPath).text);

			GameDebug.Log("version is " + BundledThemeVersion);

            bInThemeTime = GameUtility.IsInThemeTime();

            // In a limited theme time, first time when opening a game, we need to use the theme asset stored in the Resources Directory.
            bool CopiedLimitedTheme = false;
            // Copies only when the bundled theme is newer than anything cached. CopyBundledTheme
            // switches the current theme to it only during theme time.
            if (MaxCachedThemeVersion < BundledThemeVersion)
            {
                CopyBundledTheme(BundledThemeVersion, CurrentBundleTheme, bInThemeTime);
                // Set from bInThemeTime whatever CopyBundledTheme returns. When true, the
                // cached-theme load below is skipped.
                CopiedLimitedTheme = bInThemeTime;
            }
            // Read after the copy, which may have set the current theme and its cached version.
            int currentThemeVersion = cacheData.GetMaxVersionNumber("theme/" + UserStatusManager.Instance.GetCurrentThemeType().ToLower());

            // Init Unlocked themes
            string CurrentThemeType = UserStatusManager.Instance.GetCurrentThemeType();
            {
                // Classic is granted on every launch. Halloween is granted only when the event
                // flag equals 1.
                UserStatusManager.Instance.ObtainTheme("Classic");
                if (UserStatusManager.Instance.GetHalloweenEvent() == 1)
                {
                    UserStatusManager.Instance.ObtainTheme("Halloween");
                }
            }

            // Reset the current theme if the constraints aren't satisfied.
            bool IsInValidThemeTime = false;
            bool IsTryingPeriodPass = false;
            {
                // The timer id is 1-based, so the stored timestamp sits at index id - 1. An id of
                // 0 means no trial.
                int themeTimerId = UserStatusManager.Instance.GetLastThemeTimerId();
                if (themeTimerId > 0)
                {
                    long timer = UserStatusManager.Instance.GetThemeTimerAtIndex(themeTimerId - 1);
                    if (timer > 0)
                    {
                        System.DateTime MinTime = System.DateTime.MinValue;
                        // The stored value counts ticks from DateTime.MinValue, so adding it to
                        // MinValue rebuilds the original DateTime.
                        System.DateTime LastTime = MinTime.AddTicks(timer);
                        // A trial that started at 10:00 is still valid at 10:30 and has passed at
                        // 11:05, with a one-hour trial.
                        if (LastTime.AddHours(ThemeTrialHours).CompareTo(UnbiasedTime.Instance.Now()) > 0)
                        {
                            IsInValidThemeTime = true;
                        }
                        else
                        {
                            IsTryingPeriodPass = true;
                        }
                    }
                }
            }

            // Fall back to Classic when:
            // 1. Not in theme time, the current theme is the bundled theme, it isn't obtained and no trial is running
            // OR
            // 2. The current theme's cached version < required version
            // OR
            // 3. The trial period has passed and the current theme isn't obtained
            if (((!bInThemeTime) && CurrentThemeType == CurrentBundleTheme && (!UserStatusManager.Instance.HaveObtainedTheme(CurrentBundleTheme)) && !IsInValidThemeTime) || (currentThemeVersion < RequiredBundleVersion) || (IsTryingPeriodPass && !UserStatusManager.Instance.HaveObtainedTheme(CurrentThemeType)))
            {
                // Resetting the timer id as well ends any trial, so the next launch does not
                // re-evaluate it.
                CurrentThemeType = "Classic";
                UserStatusManager.Instance.SetLastThemeTimerId(0);
                UserStatusManager.Instance.SetCurrentThemeType(CurrentThemeType);
                CitrusEventManager.instance.Raise(new ThemeUpdateEvent());
            }



            // Load cached themes
            if (!CopiedLimitedTheme)
            {
                // Passes bOnlyLoad as true with the cached version. crDownloadTheme still falls
                // through to the bundled copy and the network if that version's file is missing.
                if (CurrentThemeType != "Classic")
                {
                    int themeVersion = cacheData.GetMaxVersionNumber("theme/" + CurrentThemeType.ToLower());
                    StartCoroutine(crDownloadTheme(CurrentThemeType, themeVersion, true));
                }
            }

            // Update theme version table
            StartCoroutine(crDownloadThemeVersion());
        }
    }

    public void StartDownloading()
    {
        // This only picks the suffix of the version text resource. Platforms other than iOS and
        // Android read the "Web" one.
        string platform = "Web";
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = "iOS";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            platform = "Android";
        }

        mBundleVertion = Resources.Load<TextAsset>("AssetBundleVersion" + platform).text;
		GameDebug.Log("Current Bundle Version: " + mBundleVertion);
		this.Url = Path.Combine(this.Url, this.mBundleVertion);

        this.BundleState = BundleLoadingState.VersionMapLoaded;

        // The first attempt uses the current bLocalLoad and allows failure, so it tries once. Its
        // failure callback switches to streaming assets and retries with allowFail false,
        // repeating until success. The retry starts and increments the counter before the first
        // call decrements, so the counter never reaches zero in between.
        StartCoroutine(WWWWithTimeOut("gametable", LoadGameTables,
            (www) =>
            {
                bLocalLoad = true;
                StartCoroutine(WWWWithTimeOut("gametable", LoadGameTables, null, 0, LoadBundleTimeOut, bLocalLoad));
            },
            0, LoadBundleTimeOut, bLocalLoad, true, true));
    }
	
	/// <summary>
	/// Runs once the gametable bundle has loaded. It reads the asset map and the bundle table, then
	/// hands the table to OnLoadBundleVersion.
	/// </summary>
	void LoadGameTables(WWW www, string name)
    {
		var assetBundle = www.assetBundle;
        string gameTableText = assetBundle.LoadAsset<TextAsset>("GameAssetTable").text;
        mAssetMap = Json.Deserialize(gameTableText) as Dictionary<string, object>;
        string bundleMap = assetBundle.LoadAsset<TextAsset>("GameBundleTable").text;

        mBundleId = GetBundleId(bundleMap);
        // After a remote load that found an id, the local GameBundleTable.txt is fetched from
        // streaming assets and retried until it returns non-empty text. An exact string match with
        // the remote id switches every later bundle load to local.
        if (!bLocalLoad && !string.IsNullOrEmpty(mBundleId))
        {
            StartCoroutine(WWWWithTimeOut("GameBundleTable.txt", (wwwLocal, name2) =>
            {
                bLocalLoad = this.mBundleId.Equals(wwwLocal.text);
                OnLoadBundleVersion(bundleMap, name);
            }, null, 0, LoadBundleTimeOut, true, false, true));
        }
        else
        {
            OnLoadBundleVersion(bundleMap, name);
        }
    }

    /// <summary>
    /// Returns the first line made of a single space-free token, and stops at the first empty line.
    /// For "5\nmenu x 3", it returns "5". With no such line before the end or a blank line, it
    /// returns null.
    /// </summary>
    string GetBundleId(string text)
    {
        string id = null;
        using (StringReader sr = new StringReader(text))
        {
            string curLine = string.Empty;
            while ((curLine = sr.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(curLine)) break;
                string[] tokens = curLine.Split(' ');
                if (tokens.Length == 1)
                {
                    id = tokens[0];
                    break;
                }
            }
            sr.Close();
        }
        return id;
    }

    /// <summary>
    /// Moves to Done only after the bundle table is in and every counted load has finished. It then
    /// disposes the progress requests, which GetBundleLoadingRate no longer reads.
    /// </summary>
    void Update()
	{
		if (this.BundleState == BundleLoadingState.BundleTableLoaded && 
            this.mAssetLoadingCounter == 0)
		{
			this.BundleState = BundleLoadingState.Done;
			foreach (WWW www in this.mBundleLoadingThread)
            {
                www.Dispose();
            }
            mBundleLoadingThread.Clear();
		}
	}

    /// <summary>
    /// Builds Url/&lt;platform dir&gt;/&lt;name&gt;. Every platform except iOS uses the Android
    /// folder.
    /// </summary>
    protected string NameToNetworkPath(string name)
    {
        string platformDir = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                platformDir = "Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                platformDir = "IOS";
                break;
            default:
                platformDir = "Android";
                break;
        }
        return Path.Combine( Path.Combine(Url, platformDir) , name);
    }

    protected string NameToLocalPath(string name)
    {
        // Builds <streamingAssetsPath>/AssetBundles/<name>, the fallback source used when
        // bLocalLoad or isLocal is set.
        return Path.Combine(Application.streamingAssetsPath, Path.Combine( "AssetBundles", name));
    }

	/// <summary>
	/// Reads the bundle table line by line. A single-token line is the bundle id. Other lines give
	/// the bundle name as token 0 and its version as token 2. Parsing stops at the first empty
	/// line.
	/// </summary>
	protected void OnLoadBundleVersion(string wwwText, string name)
	{
		// Set before any bundle load starts, so that each counted request registers for progress
		// and Update can later reach Done.
		this.BundleState = BundleLoadingState.BundleTableLoaded;
        
        using (StringReader sr = new StringReader(wwwText))
		{
			string curLine = string.Empty;
			while ((curLine = sr.ReadLine()) != null)
			{
				if (string.IsNullOrEmpty(curLine)) break;
				
				string[] tokens = curLine.Split(' ');
                
				if (tokens.Length == 1)
				{
					// The id never goes down. A table id of 4 with a cached id of 6 gives 6, which
					// is stored back.
					mBundleId = Mathf.Max(int.Parse(tokens[0]), cacheData.GetMaxVersionNumber("bundleId")).ToString();
                    GameDebug.Log("Current Bundle id: " + mBundleId);
                    cacheData.SetMaxVersionNumber("bundleId", int.Parse(mBundleId));
                    continue;
				}

                string bundleName = tokens[0];
                int bundleVersion = int.Parse(tokens[2]);
				int lastBundleVersion = cacheData.GetMaxVersionNumber(bundleName);
				GameDebug.Log(bundleName + " version " + bundleVersion + " last " + lastBundleVersion);
                // A themecontrol bundle newer than the cache is tried with a 60-second attempt, a
                // single try, and without holding up Done. Its version is cached only on success.
                // On failure, it is reloaded from streaming assets at the last cached version,
                // retrying until it succeeds.
                if (bundleName.Contains("themecontrol") && bundleVersion > lastBundleVersion)
                {
                    StartCoroutine(WWWWithTimeOut(bundleName, (w, s) =>
                    {
                        GameDebug.Log("theme control load from remote");
                        BundleLoadCb(w, s);
                        NetworkHost.Instance.SetupTheme();
                        cacheData.SetMaxVersionNumber(bundleName, bundleVersion);
                        cacheData.Save();
                    },
                    www =>
                    {
                        GameDebug.Log("theme control load from local");
                        StartCoroutine(WWWWithTimeOut(bundleName, (w, s) =>
                        {
                            BundleLoadCb(w, s);
                            NetworkHost.Instance.SetupTheme();
                        }, null, lastBundleVersion, LoadBundleTimeOut, true, false, false));
                    }, bundleVersion, 60f/*big durtion*/, bLocalLoad, true, false));
                }
                else
                {
                    // Takes the higher of the cached and listed versions, so a bundle's version
                    // never drops. The cache records it before the load has finished.
                    int curVersion = Mathf.Max(lastBundleVersion, bundleVersion);

                    long abTestId = UserStatusManager.Instance.GetABTestId();
                    // Dotted names are A/B variants. With test id 2, "menu.1" is skipped. With id
                    // 1, "menu.2" is skipped. Any other id loads both.
                    if (bundleName.Contains("."))
                    {
                        if ((bundleName.EndsWith("1") && abTestId == 2) ||
                            (bundleName.EndsWith("2") && abTestId == 1))
                        {
                            continue;
                        }
                    }

                    LoadBundle(bundleName, curVersion);
                    cacheData.SetMaxVersionNumber(bundleName, curVersion);
                }
			}
            // The cache is saved once after the whole table instead of after every line.
            cacheData.Save();
            sr.Close();
		}
    }

    /// <summary>
    /// Loads through Unity's versioned cache, is counted toward Done, and retries until it
    /// succeeds. A themecontrol bundle that reaches this path also reruns the theme setup.
    /// </summary>
    protected void LoadBundle(string name, int version)
    {
        StartCoroutine(WWWWithTimeOut(name, (w, s) =>
        {
            BundleLoadCb(w, s);
            if (name.Contains("themecontrol"))
            {
                NetworkHost.Instance.SetupTheme();
            }
        }, null, version, LoadBundleTimeOut, bLocalLoad, false, true));
    }

    /// <summary>
    /// Retries each attempt next frame until one succeeds, unless allowFail stops after the first
    /// failure. onComplete or onFailed runs before the counter is released.
    /// </summary>
    protected IEnumerator WWWWithTimeOut(string name, Callback<WWW, string> onComplete, Callback<WWW> onFailed, int cachingVersion, float timeOut = 10.0f, bool isLocal = false, bool allowFail = false, bool needFinish = true)
    {
        // Incremented before the first yield, so Update cannot see zero while this load is
        // pending.
        if (needFinish)
        {
            mAssetLoadingCounter++;
        }
        while (!Caching.ready)
        {
            yield return null;
        }

		bool failed = false;
        string path = string.Empty;
        WWW www;
        while (true)
        {
            failed = false;
            path = (!isLocal)
                 ? NameToNetworkPath(name)
                 : NameToLocalPath(name);
            GameDebug.Log("try loading " + path + " at version " + cachingVersion);
            // A positive version goes through Unity's cache keyed by that version. A version of 0,
            // or the -1 of an uncached entry, makes a plain request.
            if (cachingVersion > 0)
            {
                www = WWW.LoadFromCacheOrDownload(path, cachingVersion);
            }
            else
            {
                www = new WWW(path);
            }

            float timer = 0f;
            // Only counted loads started after the table arrives feed the progress average.
            if (needFinish && BundleState == BundleLoadingState.BundleTableLoaded)
            {
                this.mBundleLoadingThread.Add(www);
            }
            // Measures the timeout in scaled frame time, so a time scale of 0 stops it.
            while (!www.isDone)
            {
                if (timer > timeOut)
                {
                    failed = true;
                    break;
                }
                timer += Time.deltaTime;
                yield return null;
            }

            // A timed-out request is disposed and dropped from the progress list before the retry
            // decision.
            if (failed)
            {
                GameDebug.LogError("loading " + path + " at version " + cachingVersion + "failed with time out!");
                www.Dispose();
                mBundleLoadingThread.Remove(www);
            }
            else
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    GameDebug.LogError(www.error);
                    failed = true;
                }
                // Empty text counts as failure only for plain requests. Cached loads return a
                // bundle rather than text.
                if (cachingVersion == 0 && string.IsNullOrEmpty(www.text))
                {
                    GameDebug.LogError("www result is empty");
                    failed = true;
                }
            }

            if (!failed || allowFail)
            {
                break;
            }
            yield return null;
        }

		if (failed)
		{
            if (onFailed != null)
            {
                onFailed.Invoke(www);
            }
		}
		else
		{
			// Runs before the decrement below, so any loads this callback starts are counted first
			// and Done cannot arrive in between.
			onComplete.Invoke(www, name);
			GameDebug.Log("Done loading " + path + " at version " + cachingVersion );
		}
        if (needFinish)
        {
            mAssetLoadingCounter--;
        }
		yield break;
    }
	
    /// <summary>
    /// Bundles are used only after Done and only for paths listed in the asset map. The asset name
    /// is the last path segment, so "UI/ShopPanel" loads "shoppanel" from its mapped bundle.
    /// Otherwise the path is loaded from Resources: an "assets/resources/" prefix is stripped, any
    /// other "assets/" path returns null, and bare paths are loaded as given.
    /// </summary>
    public T LoadAsset<T>( string path, bool fromBundle = false) where T : Object
	{
		path = path.ToLower();
        if (IsDownloadEnd() && mAssetMap.ContainsKey(path.ToLower()))
        {
            string bundleName = mAssetMap[path] as string;
            AssetBundle bundle = mAssetBundleDic[bundleName];
            string[] tokens = path.Split('/');

            string assetName = tokens[tokens.Length - 1];
            return bundle.LoadAsset<T>(assetName);
        }
        else
        {
            T asset = null;
            if (path.StartsWith("assets/resources/"))
			{
				path = path.Replace("assets/resources/",string.Empty);
				asset = Resources.Load<T>(path);
			}
			else if (path.StartsWith("assets/"))
			{
				return null;
			}
			else
			{
            	asset = Resources.Load<T>(path);
			}
			return asset;
        }
    }

	/// <summary>
	/// Cuts the name at its first '.', so "menu.1" and "menu.2" share the key "menu". A later load
	/// replaces the earlier bundle under the same key.
	/// </summary>
	public void BundleLoadCb (WWW www, string name)
    {
        name = name.Split('.')[0];
        if (!mAssetBundleDic.ContainsKey(name))
        {
            mAssetBundleDic.Add(name, www.assetBundle);
        }
        else
        {
            mAssetBundleDic[name] = www.assetBundle;
        }
    }

    public bool IsDownloadEnd()
    {
        return this.BundleState == BundleLoadingState.Done;
    }

    /// <summary>
    /// Number of counted loads still running.
    /// </summary>
    public int AssetToLoad
    {
        get
        {
            return this.mAssetLoadingCounter;
        }
    }

    public BundleLoadingState GetBundleLoadingState()
    {
        return this.BundleState;
    }
	
	#region tool methods
	
	//Loader UI object
    public static GameObject LoadUIPrefab(string name, bool fromBundle = false)
    {
        // Prefixes "UI/" and resolves through LoadAsset, so bundle or Resources lookup follows the
        // same rules.
        string path = "UI/" + name;
        return LoadPrefab(path, fromBundle);
    }

    public static GameObject LoadUIGameObject(string name, bool fromBundle = false)
    {
        string path = "UI/" + name;
        return LoadGameObject(path, fromBundle);
    }

    public static Sprite LoadSprite(string path, bool fromBundle = false)
    {
        return Instance.LoadAsset<Sprite>(path, fromBundle);
    }

    /// <summary>
    /// Returns the sprite on the prefab's Image component, or null when the prefab cannot be
    /// loaded.
    /// </summary>
    public static Sprite LoadSpriteFromPrefab(string prefabPath, bool fromBundle = false)
    {
        GameObject o = LoadPrefab(prefabPath, fromBundle);
        if (o) return o.GetComponent<UnityEngine.UI.Image>().sprite;
        return null;
    }

    public static GameObject LoadPrefab(string path, bool fromBundle = false)
    {
        return Instance.LoadAsset<GameObject>(path, fromBundle);
    }
	
	/// <summary>
	/// Spawns a pooled object only to read its Image sprite, then returns it to the pool at once.
	/// </summary>
	public static Sprite LoadSpriteFromPoolBoss(string picName)
	{
		GameObject spriteGo = LoadGameObjectFromPoolBoss(picName);
		
		Sprite sprite = null;
		if(spriteGo)
		{
			sprite = spriteGo.GetComponent<UnityEngine.UI.Image>().sprite;
			PoolManager.Despawn(spriteGo.transform);
		}

		
		return sprite;
	}
	
	/// <summary>
	/// Outside play mode this returns null, so LoadSpriteFromPoolBoss returns null there.
	/// </summary>
	static GameObject LoadGameObjectFromPoolBoss(string picName)
	{
		/// if test in progress, don't ues PoolBoss system.
		if(Application.isPlaying)
		{
			return PoolManager.Spawn(picName, Vector3.zero, Quaternion.identity).gameObject;
		}
		else
		{
			return null;
		}
	}

    public static GameObject LoadGameObject(string prefabPath, bool fromBundle = false)
    {
        return Object.Instantiate(LoadPrefab(prefabPath, fromBundle));
    }

    /// <summary>
    /// Only MainMenu names bundles to unload. Unload(false) keeps assets already loaded from them,
    /// and the dictionary entries remain, so HaveBundle still reports them.
    /// </summary>
    public void SwitchBundleByNewScene(SceneType type)
    {
        List<string> bundleNames = new List<string>();
        switch (type)
        {
            case SceneType.MainMenu:
                bundleNames.Add("GameMainMenu");
                bundleNames.Add("Friend");
                break;
            case SceneType.PuzzleGame:
                break;
        }

        UnloadAsset(bundleNames);
        Resources.UnloadUnusedAssets();
    }

    private void UnloadAsset(List<string> names)
    {
        foreach (string name in names)
        {
            if (mAssetBundleDic.ContainsKey(name))
            {
                mAssetBundleDic[name].Unload(false);
            }
        }
    }

	/// <summary>
	/// Expects the dictionary key form: the name cut at its first '.', or "theme/&lt;lowercase
	/// name&gt;".
	/// </summary>
	public bool HaveBundle(string bundleName)
	{
		return mAssetBundleDic.ContainsKey(bundleName);
	}
	#endregion
	
	#region lite theme host client
	/// <summary>
	/// Builds ThemeBaseUrl/Theme/&lt;platform dir&gt;/&lt;name&gt;. Callers pass
	/// "theme/&lt;lowercase name&gt;" or "themetable". iOS uses "IOS" and every other platform uses
	/// "Android".
	/// </summary>
	string GetThemeDownloadUrl(string name)
	{
		string platformDir = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                platformDir = "Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                platformDir = "IOS";
                break;
            default:
                platformDir = "Android";
                break;
        }
        return Path.Combine(Path.Combine(Path.Combine(ThemeBaseUrl, "Theme"), platformDir), name);
    }

    /// <summary>
    /// bundleName must be in dictionary key form, such as "theme/&lt;lowercase name&gt;". It
    /// returns null when that bundle is not loaded.
    /// </summary>
    public T LoadTheme<T>(string bundleName, string spriteName) where T : Object
    {
        if (mAssetBundleDic.ContainsKey(bundleName))
        {
            var assetBundle = mAssetBundleDic[bundleName];
            return assetBundle.LoadAsset<T>(spriteName);
        }
        return null;
    }

    /// <summary>
    /// Looks for a TextAsset named AssetBundles/&lt;lowercase theme&gt;_&lt;version&gt; in
    /// Resources and returns false, changing nothing, when it is absent. Otherwise it registers the
    /// bundle and optionally makes it current. It then writes the bytes to the persistent cache so
    /// TryLoadCachedAsset can find them, and records the version.
    /// </summary>
    bool CopyBundledTheme(int version, string themeName, bool bResetTheme)
    {
        string themeAssetPath = Path.Combine("AssetBundles", themeName.ToLower());
        themeAssetPath = themeAssetPath + "_" + version.ToString();

        TextAsset themeAsset = Resources.Load<TextAsset>(themeAssetPath);
        if (themeAsset == null)
        {
            return false;
        }

        byte[] bundledAssetBytes = themeAsset.bytes;
        AssetBundle assetBundle = AssetBundle.LoadFromMemory(bundledAssetBytes);

        var name = "theme/" + themeName.ToLower();
        if (!mAssetBundleDic.ContainsKey(name))
        {
            mAssetBundleDic.Add(name, assetBundle);
        }
        else
        {
            mAssetBundleDic[name] = assetBundle;
        }
        if (bResetTheme)
        {
            UserStatusManager.Instance.SetLastThemeTimerId(0);
            UserStatusManager.Instance.SetCurrentThemeType(themeName);
            CitrusEventManager.instance.Raise(new ThemeUpdateEvent());
        }

        SaveDownloadedAsset(bundledAssetBytes, themeName, version);
        cacheData.SetMaxVersionNumber(name, version);
        cacheData.Save();
        Resources.UnloadAsset(themeAsset);
        return true;
    }

    /// <summary>
    /// Downloads only an owned or event theme that is not Classic, has no cached version, and has a
    /// known remote version. The remote version reads -1 until the theme table has arrived.
    /// </summary>
    public void StartAutoDownload(GameTheme gameTheme)
    {
        string ThemeName = gameTheme.ThemeName;
        var remoteVersion = GetRemoteThemeVersion(ThemeName);
        var localVersion = GetLocalThemeVersion(ThemeName);

        bool HasObtainedTheme = UserStatusManager.Instance.HaveObtainedTheme(ThemeName) || gameTheme.IsInEvent;
        bool NotDownloaded = (ThemeName != "Classic" && localVersion <= 0);

        if (HasObtainedTheme)
        {
            if (NotDownloaded)
            {
                if (remoteVersion > 0)
                {
                    GameAssetManager.Instance.StartCoroutine(GameAssetManager.Instance.crDownloadTheme(ThemeName, remoteVersion, false));
                }
            }
        }
    }

    /// <summary>
    /// Tries the sources in order: a bundle already in memory (unless bUpdate), the persistent
    /// cache file at this exact version, the bundled Resources copy, then the network.
    /// </summary>
    public IEnumerator crDownloadTheme(string themeName, int version, bool bOnlyLoad = false, bool bNeedRefresh = true, bool bUpdate = false)
    {
        string name = "theme/" + themeName.ToLower();

        var path = GetThemeDownloadUrl(name);
        if (mAssetBundleDic.ContainsKey(name) && (!bUpdate))
        {
            UserStatusManager.Instance.SetCurrentThemeType(themeName);
            if (bNeedRefresh)
            {
                CitrusEventManager.instance.Raise(new ThemeUpdateEvent());
            }
            yield break;
        }

        if (TryLoadCachedAsset(themeName, version, bNeedRefresh))
        {
            GameDebug.Log("Load the asset " + themeName + " from cache");
            yield break;
        }

        // This only logs. Execution still falls through to the bundled copy and the download.
        if (bOnlyLoad)
        {
            GameDebug.Log("The asset bundle used last time is not cached, there is something wrong.");
        }

        if (CopyBundledTheme(version, themeName, true))
        {
            yield break;
        }

        WWW www = new WWW(path);
        GameDebug.Log("Path is " + path);

        {
            float timer = 0f;

            GameTheme gameTheme = NetworkHost.Instance.GameThemeArray.Find(th => th.ThemeName == themeName);
            // Progress is reported through events each frame. -1 marks the end of a download,
            // whether it finished or timed out.
            gameTheme.Progress = 0f;
            CitrusEventManager.instance.Raise(new ThemeProgressEvent(themeName));
            CitrusEventManager.instance.Raise(new ThemeStatusEvent(themeName));
            while (!www.isDone)
            {
                if (timer > ThemeDownloadTimeout)
                {
                    GameDebug.Log("There is a time out when downloading " + path);
                    gameTheme.Progress = -1f;
                    CitrusEventManager.instance.Raise(new ThemeProgressEvent(themeName));
                    break;
                }
                timer += Time.deltaTime;

                gameTheme.Progress = www.progress;
                CitrusEventManager.instance.Raise(new ThemeProgressEvent(themeName));
                yield return null;
            }
            gameTheme.Progress = -1f;
        }
        CitrusEventManager.instance.Raise(new ThemeProgressEvent(themeName));

        // Success needs both no error and a bundle. A download that timed out has no bundle and
        // lands in the error branch.
        if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
        {
            GameDebug.Log("Download Theme " + themeName);
            cacheData.SetMaxVersionNumber(name, version);
            // The key holds no '.', so BundleLoadCb stores it unchanged. This path does not make
            // the theme current.
            BundleLoadCb(www, name);
            SaveDownloadedAsset(www, themeName, version);
            cacheData.Save();
        }
        else
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                GameDebug.Log(www.error);
            }
            else
            {
                GameDebug.Log("There is some unknown error");
            }
        }
        CitrusEventManager.instance.Raise(new ThemeStatusEvent(themeName));
    }

    /// <summary>
    /// Keyed by token 0 of the theme table. GetRemoteThemeVersion looks themes up as
    /// "theme/&lt;lowercase name&gt;".
    /// </summary>
    private Dictionary<string, int> RemoteThemeVersionDic = new Dictionary<string, int>();

    /// <summary>
    /// On any failure, waits 60 seconds and starts a fresh copy of itself, so it keeps retrying
    /// until the table arrives.
    /// </summary>
    IEnumerator crDownloadThemeVersion()
    {
        var path = GetThemeDownloadUrl("themetable");
        WWW www = new WWW(path);

        GameDebug.Log("Path is " + path);

        {
            float timer = 0f;

            while (!www.isDone)
            {
                if (timer > ThemeDownloadTimeout)
                {
                    GameDebug.Log("There is a time out when downloading " + path);
                    break;
                }
                timer += Time.deltaTime;
                yield return null;
            }
        }

        if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
        {
			string gameTableText = www.assetBundle.LoadAsset<TextAsset>("GameBundleTable").text;
			using (StringReader sr = new StringReader(gameTableText))
			{
				string curLine = string.Empty;
				while ((curLine = sr.ReadLine()) != null)
				{
					if (string.IsNullOrEmpty(curLine)) break;
					
					string[] tokens = curLine.Split(' ');
	                
					// Reads the version from token 2. Lines with fewer than three tokens are
					// skipped rather than read as an id.
					if (tokens.Length >= 3)
					{
						string ThemeName = tokens[0];
						string ThemeVersion = tokens[2];
                        GameDebug.Log("Bundle Name " + ThemeName + " Version " + ThemeVersion);
						RemoteThemeVersionDic.Add(ThemeName, int.Parse(ThemeVersion));
					}
				}
			}
        }
        else
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                GameDebug.Log(www.error);
                yield return new WaitForSeconds(60);
                StartCoroutine(crDownloadThemeVersion());
                yield break;
            }
            else
            {
                GameDebug.Log("There is some unknown error");
                yield return new WaitForSeconds(60);
                StartCoroutine(crDownloadThemeVersion());
                yield break;
            }
        }
    }

    #endregion

    #region Cache Actions
    /// <summary>
    /// Gives &lt;persistentDataPath&gt;/&lt;theme&gt;/&lt;version&gt;. For "Classic" at version 3,
    /// the file inside is .../Classic/3/classic.
    /// </summary>
    public string GetCachedAssetPath(string theme, int version)
    {
        return Path.Combine(Application.persistentDataPath, Path.Combine(theme, version.ToString()));
    }

    public void SaveDownloadedAsset(WWW obj, string theme, int version)
    {
        SaveDownloadedAsset(obj.bytes, theme, version);
    }

    /// <summary>
    /// Creates the version folder when needed and overwrites any earlier file there.
    /// </summary>
    public void SaveDownloadedAsset(byte[] bytes, string theme, int version)
    {
        string cachedDir = GetCachedAssetPath(theme, version);
        if (!Directory.Exists(cachedDir))
        {
            Directory.CreateDirectory(cachedDir);
        }

        string cachedFilePath = Path.Combine(cachedDir, theme.ToLower());
        File.WriteAllBytes(cachedFilePath, bytes);
    }

    /// <summary>
    /// Succeeds only for the exact version requested, with no fallback to other cached versions. On
    /// success it also makes the theme current.
    /// </summary>
    public bool TryLoadCachedAsset(string theme, int version, bool bNeedRefresh = true)
    {
        string cachedDir = GetCachedAssetPath(theme, version);
        if (!Directory.Exists(cachedDir)) return false;

        string cachedFilePath = Path.Combine(cachedDir, theme.ToLower());
        if (!File.Exists(cachedFilePath)) return false;

        byte[] bytes = File.ReadAllBytes(cachedFilePath);
        AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);
        UserStatusManager.Instance.SetCurrentThemeType(theme);

        var name = "theme/" + theme.ToLower();
        if (!mAssetBundleDic.ContainsKey(name))
        {
            mAssetBundleDic.Add(name, bundle);
        }
        else
        {
            mAssetBundleDic[name] = bundle;
        }

        if (bNeedRefresh)
        {
            CitrusEventManager.instance.Raise(new ThemeUpdateEvent());
        }

        return true;
    }


    /// <summary>
    /// Returns -1 when the table has not arrived or does not list the theme.
    /// </summary>
    public int GetRemoteThemeVersion(string ThemeName)
    {
        string Name = "theme/" + ThemeName.ToLower();
        if (RemoteThemeVersionDic.ContainsKey(Name))
        {
            return RemoteThemeVersionDic[Name];
        }

        return -1;
    }

    public int GetLocalThemeVersion(string ThemeName)
    {
        string Name = "theme/" + ThemeName.ToLower();
        return cacheData.GetMaxVersionNumber(Name);
    }

    #endregion
}

/// <summary>
/// Persists a name-to-version map under the save name "UserCache". Changes stay in memory until
/// Save is called.
/// </summary>
public class UserCacheData : UserData
{
    public static string SaveName = "UserCache";

    public UserCacheData()
    {
    }

    /// <summary>
    /// Leaves the empty map in place when no saved tag exists, for example on a first run.
    /// </summary>
    public override void Read(ES2Reader reader)
    {
        if (TagExists(mCacheVersionName))
        {
            cacheVersionDic = reader.ReadDictionary<string, int>(TagWithId(mCacheVersionName));
        }
    }

    public override void Write(ES2Writer writer)
    {
        writer.Write<string, int>(cacheVersionDic, TagWithId(mCacheVersionName));
    }

    protected override string GetFileName()
    {
        return SaveName;
    }

    #region get/set

    Dictionary<string, int> cacheVersionDic = new Dictionary<string, int>();

    protected string mCacheVersionName = "CacheVersionName";

    /// <summary>
    /// Returns -1 for unknown names. Callers rely on this to treat a bundle as never cached.
    /// </summary>
    public int GetMaxVersionNumber(string name)
    {
        if (cacheVersionDic != null && cacheVersionDic.ContainsKey(name))
        {
            return cacheVersionDic[name];
        }
        return -1;
    }

    /// <summary>
    /// Inserts or overwrites a version without comparing it to the old one. Callers apply Max
    /// themselves where a version must not drop.
    /// </summary>
    public void SetMaxVersionNumber(string name, int number)
    {
        if (cacheVersionDic.ContainsKey(name))
        {
            cacheVersionDic[name] = number;
        }
        else
        {
            cacheVersionDic.Add(name, number);
        }
    }

    #endregion
}
