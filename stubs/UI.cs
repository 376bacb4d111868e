// Stand-in for UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events,
// UnityEngine.SceneManagement, TextMeshPro and Odin's Sirenix.Utilities: the UI keeps its state; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
        public void RemoveListener(UnityAction call) => listeners -= call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material = new Material();
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Canvas : Behaviour
    {
    }

    public class GraphicRaycaster : Behaviour
    {
    }

    public class RectTransform : Transform
    {
    }

    /// <summary>Layout is drawing work; there is nothing to place here.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>A load destroys the roots not kept by DontDestroyOnLoad, raises sceneLoaded, then
    /// completes its AsyncOperation.</summary>
    public static class SceneManager
    {
        internal static Scene active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => new AsyncOperation(() => Engine.LoadScene(sceneName));
        /// <summary>
        /// Every load is reported here as LoadSceneMode.Single, since this stub has no additive
        /// load; Unity reports the mode the scene was actually loaded with.
        /// </summary>
        internal static void Loaded() => sceneLoaded?.Invoke(active, LoadSceneMode.Single);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}

namespace Sirenix.Utilities
{
    /// <summary>Stand-in for Odin's type helper.</summary>
    public static class TypeExtensions
    {
        public static T GetAttribute<T>(this Type type) where T : Attribute =>
            (T)Attribute.GetCustomAttribute(type, typeof(T), true);
    }
}
