/*
 * Plays background music and sound effects from one persistent object, and reacts to framework
 * events that change music volume, resume music or start a new game. Music goes through a fade
 * coroutine that ramps the volume toward a target and then runs a callback, which is how one track
 * fades out before the next begins. One-shot effects are throttled per clip name by a table of
 * seconds since the last play, which Update advances every frame and a game start clears. Looped
 * effects share a single source taken from the first forced source.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Asks the sound manager to fade music to Volume over Duration seconds; the constructor's default
/// duration matches the field initialiser.
/// </summary>
public class MusicVolumeEvent : CitrusGameEvent {
     public float Duration = 0.5f, Volume = 1.0f;
     public MusicVolumeEvent(float vol, float duration = 0.5f) {
          Duration = duration;
          Volume = vol;
     }
}

/// <summary>
/// Raised to unpause background music if it is currently paused.
/// </summary>
public class ResumeBGMEvent : CitrusGameEvent {
     public ResumeBGMEvent() {
     }
}

[RequireComponent(typeof(AudioSource))]
public class GameSoundManager : Singleton<GameSoundManager>
{
     public enum SFXPriority{
          Force,
          Kickable,
          OnlyEmpty,
          Count,
     }
     public enum SFXSourceType {
          Basic,
          Count,
     }

     public AudioClip defaultButtonSound;
     public AudioClip defaultButtonInvalidSound;
     public AudioClip defaultButtonCloseSound;

     public AudioClip earnGoldSound;
     public AudioClip earnDiamondSound;
     public AudioClip buyDiamondSound;
     public AudioClip earnLifeSound;
     public AudioClip fillLifeSound;
     public AudioClip getStuffSound;
     public AudioClip openSound;
     public AudioClip unlockSound;
     public AudioClip lottoryBGM;
     public AudioClip lottoryPackageSmall;
     public AudioClip lottoryPackageLarge;
     public AudioClip themeGain;

     public AudioClip christmasWin;
     public AudioClip boxOpen;
     public AudioClip boxShow;
     public AudioClip elfly;
     public AudioClip lightup;

     [SerializeField]
     private AudioSource BGMSource = null;
     [SerializeField]
     private AudioSource FXSource = null;
     /// <summary>
     /// Source for looped effects, taken from ForceBasicSources[0] in Awake; it stays null when
     /// that array is unset or empty, and then the looping branch of Play and Stop do nothing.
     /// </summary>
     private AudioSource LoopedFXSource = null;
     /// <summary>
     /// Seconds since each clip name was last played as a one-shot; a new name starts at
     /// float.MaxValue so its first play passes any ordinary cooldown.
     /// </summary>
     private Dictionary<string, float> mSFXCDDic = new Dictionary<string, float>();
     /// <summary>
     /// The running fade is kept so that a new fade can stop it first instead of two fades fighting
     /// over the volume.
     /// </summary>
     private Coroutine MusicCoroutine = null;

     [SerializeField]
     protected AudioSource[] KickableBasicSources = null;
     [SerializeField]
     protected AudioSource[] ForceBasicSources = null;
     protected List<int> KickableSequence = new List<int>();


     // Use this for initialization
     void Awake()
     {
          // Keeps the manager across scene loads, so the listeners registered below stay in place
          // until OnDestroy removes them.
          DontDestroyOnLoad(this);
          CitrusEventManager.instance.AddListener<MusicVolumeEvent>(OnMusicVolumeEvent);
          CitrusEventManager.instance.AddListener<ResumeBGMEvent>(OnResumeBGMEvent);
          CitrusEventManager.instance.AddListener<GameMain.GameStartEvent>(OnGameReset);
          // The required AudioSource on this object becomes the music source, replacing whatever
          // the inspector assigned.
          BGMSource = GetComponent<AudioSource>();

          if (ForceBasicSources != null && ForceBasicSources.Length > 0) {
               LoopedFXSource = ForceBasicSources[0];
          }
     }

     private void OnGameReset(GameMain.GameStartEvent e)
     {
          // A new game forgets all cooldowns, so every effect can play straight away.
          mSFXCDDic.Clear();
     }

     void OnDestroy()
     {
          CitrusEventManager.instance.RemoveListener<MusicVolumeEvent>(OnMusicVolumeEvent);
          CitrusEventManager.instance.RemoveListener<ResumeBGMEvent>(OnResumeBGMEvent);
          CitrusEventManager.instance.RemoveListener<GameMain.GameStartEvent>(OnGameReset);
     }

     // Use this for initialization
     void Start()
     {
     }

     // Update is called once per frame
     void Update()
     {
          // Keeps this object, and so its audio sources, at the main camera's position every
          // frame.
          this.transform.position = Camera.main.transform.position;

          // The keys are copied first because writing to a dictionary entry while enumerating its
          // Keys invalidates the enumerator.
          List<string> keys = new List<string>(mSFXCDDic.Keys);
          foreach (string key in keys)
          {
               mSFXCDDic[key] += Time.deltaTime;
          }
     }

     void OnResumeBGMEvent(ResumeBGMEvent e)
     {
          ResumeBGM();
     }

     public void PauseBGM()
     {
          if (BGMSource != null && BGMSource.isPlaying)
          {
               BGMSource.Pause();
          }
     }

     public void ResumeBGM() {
          if (BGMSource != null && !BGMSource.isPlaying) {
               BGMSource.UnPause();
          }
     }

     /// <summary>
     /// Fades the music to volTo over duration seconds and forces the target to 0 while the music
     /// toggle is off. It replaces any fade still running; a fade stopped this way never calls its
     /// callback.
     /// </summary>
     void BGMFadeTo(float duration, float volTo, Callback cb = null) {
          if (!UserStatusManager.Instance.GetMusicToggle()) {
               volTo = 0;
          }
          if (MusicCoroutine != null) {
               StopCoroutine(MusicCoroutine);
          }
          MusicCoroutine = StartCoroutine(FadeBGM(duration, volTo, cb));
     }

     IEnumerator FadeBGM(float duration, float volTo, Callback cb)
     {
          // A stopped track is started only when fading up, so fading silent music to zero leaves
          // it stopped.
          if (!BGMSource.isPlaying && volTo != 0) {
               BGMSource.Play();
          }

          // Constant rate per second from the current volume. Example: volume 1, target 0 and
          // duration 1 give a speed of -1, so at 60 frames per second each step lowers the volume
          // by about 0.0167.
          float speed = (volTo - BGMSource.volume) / duration;
          while (true) {
               float newVol = BGMSource.volume + speed * Time.deltaTime;
               // Ends when this step would reach or cross the target from either side, and snaps
               // to the exact target so the zero check below sees it.
               if (((BGMSource.volume <= volTo) && (volTo <= newVol)) || ((BGMSource.volume >= volTo) && (volTo >= newVol))) {
                    BGMSource.volume = volTo;
                    break;
               }
               else {
                    BGMSource.volume = newVol;
               }
               // Waits roughly one frame between steps.
               yield return new WaitForSeconds(0);
          }

          // A track faded to silence is stopped rather than left playing muted.
          if (BGMSource.volume == 0) {
               BGMSource.Stop();
          }
          MusicCoroutine = null;
          if (cb != null) {
               cb();
          }
     }

     public void StopBGM()
     {
          if(BGMSource != null)
          {
               BGMSource.Stop();
          }
     }

     protected void PlayBGM(AudioClip clip)
     {
          if(clip == null)
          {
               return;
          }

          if(BGMSource == null)
          {
               return;
          }

          // A playing track fades out over one second and the new clip is swapped in from the
          // callback. Otherwise the clip starts at volume 0 and fades up over 0.1 seconds, a fade
          // that BGMFadeTo keeps at 0 when music is off.
          if(BGMSource.isPlaying)
          {
               BGMFadeTo(1.0f, 0, delegate() {
                    BGMSource.Stop();
                    BGMSource.clip = clip;
                    BGMSource.volume = 0;
                    BGMSource.Play();
                    BGMFadeTo(0.1f, 1.0f);
               });
          }
          else
          {
               BGMSource.clip = clip;
               BGMSource.volume = 0;
               BGMSource.Play();
               BGMFadeTo(0.1f, 1.0f);
          }
     }

     public IEnumerator crPlayBGM(AudioClip startClip, AudioClip loopClip = null)
     {
          // Touches no music while an interstitial ad is showing, checking again every frame.
          while (AdsUtility.Instance.WithInterstitial()) {
               yield return null;
          }
          // A playing track fades out over one second before the start clip begins.
          float fadeOut = BGMSource.isPlaying ? 1.0f : 0f;
          PlayBGM(startClip);
          if (loopClip != null)
          {
               // Waits for the fade-out plus the intro's length. Example: with music already
               // playing and a 12-second start clip, the wait is 13 seconds.
               yield return new WaitForSeconds(fadeOut + startClip.length);
               // Switches to the loop only if no other track has taken the source in the meantime.
               if (BGMSource.clip == startClip) {
                    StopBGM();
                    PlayBGM(loopClip);
               }
          }
     }

     void OnMusicVolumeEvent(MusicVolumeEvent e)
     {
          BGMFadeTo(e.Duration, e.Volume);
     }

     /// <summary>
     /// In singleMode the clip plays as a one-shot on FXSource, throttled to once per cd seconds
     /// per clip name; otherwise it replaces whatever loops on LoopedFXSource and repeats until
     /// Stop.
     /// </summary>
     public void Play(AudioClip clip, float cd = 0.1f, bool singleMode = true, SFXPriority priority = SFXPriority.Kickable, SFXSourceType sourceType = SFXSourceType.Basic)
     {
          if(clip == null)
          {
               return;
          }

          // While the sound toggle is off nothing plays and no cooldown entry is recorded.
          if (!UserStatusManager.Instance.GetSoundToggle())
               return;

          if (singleMode)
          {
               float time = Single.MaxValue;
               if (mSFXCDDic.ContainsKey(clip.name))
               {
                    time = mSFXCDDic[clip.name];
               }
               else
               {
                    mSFXCDDic.Add(clip.name, time);
               }
               // A cd of 0 turns the throttle off. Example: with the default cd of 0.1, a clip
               // last played 0.05 seconds ago is skipped, while one last played 0.12 seconds ago
               // plays and its timer resets to 0, even when FXSource is null.
               if (time > cd || cd.Equals(0))
               {
                    mSFXCDDic[clip.name] = 0;
                    if(FXSource != null)
                    {
                         FXSource.PlayOneShot(clip);
                    }
               }
          }
          else
          {
               if (LoopedFXSource != null) {
                    LoopedFXSource.loop = true;
                    LoopedFXSource.clip = clip;
                    LoopedFXSource.Play();
               }
          }
     }

     public void Stop(AudioClip clip = null) {
          if(LoopedFXSource == null)
          {
               return;
          }

          // When a clip is given, the source is stopped only if that clip matches the looped clip
          // by name; with no clip given, or with no clip on the source, it stops anyway.
          if (clip != null && LoopedFXSource.clip != null && clip.name != LoopedFXSource.clip.name)
          {
               return;
          }

          LoopedFXSource.Stop();
     }

     /// <summary>
     /// Returns the index of the first source that is not playing, or -1 when every source is busy
     /// or the array is empty.
     /// </summary>
     protected int FindEmptySource(AudioSource[] sources)
     {
          for (int i = 0; i < sources.Length; ++i)
          {
               if (!sources[i].isPlaying)
               {
                    return i;
               }
          }
          return -1;
     }
}
