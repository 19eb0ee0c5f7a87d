/*
 * Base behaviour for a scene. On Awake it registers itself as the current scene for static lookup
 * and starts loading the scene's music clips. It can raise chosen objects above the rest of the
 * UI, either by giving them an overriding Canvas on the PopUpMenu sorting layer or by reparenting
 * them under a highlight layer. For each reparented object the parent, sibling index, z position,
 * canvas sorting flag and particle choice are cached, so RemoveAllHilite can put it back and undo
 * both kinds of highlight at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine.UI;

public class UnityScene : MonoBehaviour
{
     public enum SceneType {
          None,
          GameStarting,
          GameLoading,
          GameMainMenu,
          GamePuzzleMain,
          Count,
     }

     public SceneType CurrentSceneType = SceneType.None;
     [SerializeField]
     private Transform HiliteLayer = null;
     /// <summary>
     /// Set by each scene's Awake; GetCurrentScene returns whichever scene woke last.
     /// </summary>
     protected static UnityScene smCurrentScene = null;
     public Transform FaderLayer = null;
     /// <summary>
     /// Base sorting order for override canvases; HiliteObject adds its priority bias to it.
     /// </summary>
     public const int DefaultSortingOrder = 1100;

     [SerializeField]
     protected AudioClip DefaultBGMClip;
     [SerializeField]
     protected AudioClip DefaultBGMLoopClip;
     [HideInInspector]
     protected AudioClip BGMClip;
     [HideInInspector]
     protected AudioClip BGMLoopClip;

     [SerializeField]
     protected List<GameObject> Pools;

     private List<Canvas> OverideCanvasPool = new List<Canvas>();
     private List<GraphicRaycaster> OverideRaycasterPool = new List<GraphicRaycaster>();
     /// <summary>
     /// Where a reparented object came from, kept so that RemoveAllHilite can restore it.
     /// </summary>
     struct HiliteObjCache
     {
          public Transform T;
          public int Idx;
          public float zOrder;
          public bool sortingOverride;
          public bool includeParticle;
          public HiliteObjCache(Transform t, int i, float z, bool so, bool bParticle) { T = t; Idx = i; zOrder = z; sortingOverride = so; includeParticle = bParticle; }
     }
     private Dictionary<GameObject, HiliteObjCache> mHilitedObjDic = new Dictionary<GameObject, HiliteObjCache>();

     protected Transform GetFaderLayer()
     {
          return FaderLayer;
     }

     public static UnityScene GetCurrentScene()
     {
          return smCurrentScene;
     }
     public static UnitySceneWithCommonPopups GetCurrentSceneWithCommonPopups()
     {
          // Returns null when the current scene is not a UnitySceneWithCommonPopups.
          return smCurrentScene as UnitySceneWithCommonPopups;
     }

     /// <summary>
     /// Reuses an existing Canvas and GraphicRaycaster or adds them, so the object sorts on its own
     /// layer and order and still receives UI raycasts.
     /// </summary>
     protected void AddComponentOveride(GameObject component, int sortingOrder = DefaultSortingOrder, string layerName = "PopUpMenu")
     {
          Canvas canvas = component.GetComponent<Canvas>();
          if (canvas == null)
          {
               canvas = component.AddComponent<Canvas>();
          }
          OverideCanvasPool.Add(canvas);
          canvas.overrideSorting = true;
          canvas.sortingLayerName = layerName;
          canvas.sortingOrder = sortingOrder;

          GraphicRaycaster gr = component.GetComponent<GraphicRaycaster>();
          if (gr == null)
          {
               gr = component.AddComponent<GraphicRaycaster>();
          }
          OverideRaycasterPool.Add(gr);

          // Turning the object off and on again runs its OnDisable and OnEnable.
          component.SetActive(false);
          component.SetActive(true);
     }

     protected void RemoveCanvasOverrides()
     {
          // Only the sorting flag is reset; the Canvas and GraphicRaycaster components stay
          // attached.
          foreach (var obj in OverideCanvasPool)
          {
               obj.overrideSorting = false;
          }
          OverideCanvasPool.Clear();
     }

     public void HiliteObject(GameObject obj, bool useCanvasOverride = false, int priorityBias = 0, bool applyToParticles = false)
     {
          // Canvas-override highlights are not recorded in the dictionary, so IsHilited reports
          // false for them.
          if (useCanvasOverride)
          {
               AddComponentOveride(obj, UnityScene.DefaultSortingOrder + priorityBias, "PopUpMenu");
          }
          else if (obj.transform.parent != HiliteLayer)
          {
               var canvas = obj.GetComponent<Canvas>();
               // Records the original placement before moving the object; an object already under
               // the highlight layer skips this branch, so it is not added twice.
               mHilitedObjDic.Add(obj, new HiliteObjCache(obj.transform.parent
                       , obj.transform.GetSiblingIndex()
                       , obj.transform.localPosition.z
                       , canvas == null ? false : canvas.overrideSorting
                       , applyToParticles));

               // The object's own canvas override is switched off so it sorts by its place under
               // the highlight layer; the cached flag restores it later.
               if (canvas != null)
               {
                    canvas.overrideSorting = false;
               }

               // Keeps the world position while reparenting, then zeroes z in the layer's local
               // space.
               obj.transform.SetParent(HiliteLayer, true);
               obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 0);

               // Particle renderers sort by their own layer and order rather than by parent, so
               // they are moved to the PopUpMenu layer at order 2000.
               if (applyToParticles)
               {
                    ParticleSystemRenderer[] renderers = obj.GetComponentsInChildren<ParticleSystemRenderer>();
                    for (int i = 0; i < renderers.Length; ++i)
                    {
                         renderers[i].sortingLayerName = "PopUpMenu";
                         renderers[i].sortingOrder = 2000;
                    }
               }
          }
     }

     public void RemoveAllHilite()
     {
          RemoveCanvasOverrides();
          foreach (var pair in mHilitedObjDic)
          {
               // An object moved elsewhere since it was highlighted stays where it is, but its
               // entry is still dropped by the Clear below.
               if (pair.Key.transform.parent == HiliteLayer)
               {
                    pair.Key.transform.SetParent(pair.Value.T);
                    pair.Key.transform.SetSiblingIndex(pair.Value.Idx);
                    pair.Key.transform.localPosition = new Vector3(pair.Key.transform.localPosition.x, pair.Key.transform.localPosition.y, pair.Value.zOrder);
                    if (pair.Key.GetComponent<Canvas>() != null)
                    {
                         pair.Key.GetComponent<Canvas>().overrideSorting = pair.Value.sortingOverride;
                    }

                    if (pair.Value.includeParticle)
                    {
                         ParticleSystemRenderer[] renderers = pair.Key.GetComponentsInChildren<ParticleSystemRenderer>();
                         for (int i = 0; i < renderers.Length; ++i)
                         {
                              // Particles go back to the Top layer at order 0, not to whatever
                              // layer they had before.
                              renderers[i].sortingLayerName = "Top";
                              renderers[i].sortingOrder = 0;
                         }
                    }
               }
          }

          mHilitedObjDic.Clear();
     }

     public bool IsHilited(GameObject obj)
     {
          return mHilitedObjDic.ContainsKey(obj);
     }

     // Use this for initialization
     public IEnumerator SetupMusic() {
          // Classic uses the inspector clips. Any other theme type, lowercased, names a bundle
          // holding clips named bgm_ plus the lowercased scene type, with an optional _loop
          // variant. Example: "Winter" in a GameMainMenu scene loads bgm_gamemainmenu and
          // bgm_gamemainmenu_loop from theme/winter.
          string type = UserStatusManager.Instance.GetCurrentThemeType();
          if (type == "Classic") {
               BGMClip = DefaultBGMClip;
               BGMLoopClip = DefaultBGMLoopClip;
          }
          else {
               string theme = type.ToLower();
               // Reads the current scene's type, which is this scene when the call comes from its
               // own Awake.
               string BGMName = "bgm_" + GetCurrentScene().CurrentSceneType.ToString().ToLower();
               // Waits frame by frame until the bundle is available; if it never arrives the clips
               // stay unset.
               while (!GameAssetManager.Instance.HaveBundle("theme/" + theme))
               {
                    yield return null;
               }
               BGMClip = GameAssetManager.Instance.LoadTheme<AudioClip>("theme/" + theme, BGMName);
               BGMLoopClip = GameAssetManager.Instance.LoadTheme<AudioClip>("theme/" + theme, BGMName + "_loop");

               // A missing theme clip falls back to the default one.
               if (BGMClip == null && DefaultBGMClip != null) {
                    BGMClip = DefaultBGMClip;
               }
               if (BGMLoopClip == null && DefaultBGMLoopClip != null) {
                    BGMLoopClip = DefaultBGMLoopClip;
               }
          }
     }

     // Use this for initialization
     protected virtual void Awake() {
          // Registers first so that SetupMusic, which runs up to its first yield inside
          // StartCoroutine, already sees this scene as current.
          smCurrentScene = this;
          this.StartCoroutine(this.SetupMusic());
     }

     public Transform GetHighlightLayer()
     {
          return HiliteLayer;
     }
}
