/*
 * Stand-in for Unity's UI, event system and TextMeshPro types; it is not Unity. A button invokes
 * onClick on a pointer click only while it is interactable and active in the hierarchy.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UI, event and TextMeshPro types: listener chaining, a click gate, and a
    /// scrollbar value that is clamped to 0..1 but, unlike Unity's Scrollbar, raises no change
    /// event.
    /// </summary>
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction mListeners;

        public void AddListener(UnityAction listener) => mListeners += listener;

        public void RemoveAllListeners() => mListeners = null;

        public void Invoke() => mListeners?.Invoke();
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

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public bool interactable = true;

        public UnityEvent onClick { get; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }

    public class Scrollbar : MonoBehaviour
    {
        [SerializeField]
        private float mValue;

        public float value { get => mValue; set => mValue = Mathf.Clamp01(value); }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}
