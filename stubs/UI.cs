// Stand-in for Unity's UI and scene manager (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.SceneManagement): text, input fields, buttons, the selected object and scene loads.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class UnityEvent
    {
        List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) Engine.Safely(l); }
    }

    public class UnityEvent<T>
    {
        List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => listeners.Add(call);
        public void Invoke(T arg) { foreach (var l in listeners.ToArray()) Engine.Safely(() => l(arg)); }
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Component
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public bool isFocused => EventSystems.EventSystem.selected == gameObject;
        public void ActivateInputField() => EventSystems.EventSystem.selected = gameObject;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        internal static GameObject selected;
        /// <summary>
        /// No OnSelect or OnDeselect reaches the new or the old object, as Unity's EventSystem
        /// sends them.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => EventSystem.selected = selected;
    }

    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
