// Stands in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and the event system's pointer types (UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
            public bool hasArgument;
        }

        readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        internal UnityEventBase Clone(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in persistentCalls)
                copy.persistentCalls.Add(new PersistentCall { target = remap(c.target), methodName = c.methodName,
                    argument = c.argument is Object o ? remap(o) : c.argument, hasArgument = c.hasArgument });
            return copy;
        }

        /// <summary>
        /// Catches and logs each listener's exception and then goes on to the next listener,
        /// whereas Unity's UnityEvent.Invoke lets an exception from a listener propagate.
        /// </summary>
        protected void Run(object[] args)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                try
                {
                    Call(call, args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                }
            }
        }

        static void Call(PersistentCall c, object[] args)
        {
            var methods = c.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == c.methodName).ToArray();
            var a = c.hasArgument ? new[] { c.argument } : args;
            var method = methods.FirstOrDefault(m => Fits(m, a));
            if (method == null && !c.hasArgument)
            {
                a = new object[0];
                method = methods.FirstOrDefault(m => Fits(m, a));
            }
            if (method == null)
                throw new MissingMethodException(c.target.GetType().Name, c.methodName);
            method.Invoke(c.target, a);
        }

        static bool Fits(MethodInfo m, object[] a)
        {
            var p = m.GetParameters();
            if (p.Length != a.Length)
                return false;
            if (p.Length == 0)
                return true;
            var t = p[0].ParameterType;
            return a[0] == null ? !t.IsValueType : t.IsInstanceOfType(a[0]);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke()
        {
            Run(new object[0]);
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            Run(new object[] { arg0 });
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Looks up an Image component on the same object, whereas Unity's Selectable.image returns
        /// its targetGraphic cast to Image.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Ignores eventData, so any pointer button clicks the button, whereas Unity's Button only
        /// responds to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        public Graphic placeholder;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        float m_Value;
        /// <summary>
        /// Clamps to a fixed 0..1 range and raises no event, whereas Unity's Slider clamps to its
        /// minValue and maxValue and invokes onValueChanged.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Math.Clamp(value, 0f, 1f); }
    }
}
