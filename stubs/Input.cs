// Stand-in for Unity's Input System: registered processors, and the PlayerInput component in
// "Send Messages" mode. Which scheme binds which action to which processor is the host's data, as
// the input actions asset is; the host hands the device's values in through PlayerInput.Send.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
    }

    public abstract class InputProcessor<TValue> where TValue : struct
    {
        public abstract TValue Process(TValue value, InputControl control);
    }

    public static class InputSystem
    {
        internal static readonly Dictionary<string, Type> processors = new Dictionary<string, Type>();

        /// <summary>
        /// Known by the class name less "Processor", as Unity names it.
        /// </summary>
        public static void RegisterProcessor<T>()
        {
            string name = typeof(T).Name;
            processors[name.EndsWith("Processor") ? name.Substring(0, name.Length - "Processor".Length) : name] = typeof(T);
        }
    }

    public class InputValue
    {
        private readonly object _value;

        internal InputValue(object value) { _value = value; }

        public T Get<T>() => (T)_value;
        public bool isPressed => _value is bool pressed && pressed;
    }

    public class PlayerInput : MonoBehaviour
    {
        private readonly Dictionary<(string, string), string> _bindings = new Dictionary<(string, string), string>();
        private readonly Dictionary<string, InputProcessor<Vector2>> _processors = new Dictionary<string, InputProcessor<Vector2>>();

        private string _controlScheme;
        public bool inputIsActive { get; private set; } = true;

        public void SwitchCurrentControlScheme(string controlScheme) => _controlScheme = controlScheme;
        public void ActivateInput() => inputIsActive = true;
        public void DeactivateInput() => inputIsActive = false;

        /// <summary>
        /// The host's data: in scheme, action's binding runs the registered processor.
        /// </summary>
        public void Bind(string scheme, string action, string processor) => _bindings[(scheme, action)] = processor;

        /// <summary>
        /// The host's side: hands a device's value (a Vector2, or true for a press) to the player
        /// as an On[Action] message, after the processor that the scheme's binding names. A
        /// processor is made when first needed.
        /// </summary>
        public void Send(string action, object value)
        {
            if (!inputIsActive || !isActiveAndEnabled) return;
            if (value is Vector2 v && _bindings.TryGetValue((_controlScheme, action), out string name))
            {
                if (!_processors.TryGetValue(name, out InputProcessor<Vector2> processor))
                {
                    processor = (InputProcessor<Vector2>)Activator.CreateInstance(InputSystem.processors[name]);
                    _processors[name] = processor;
                }
                value = processor.Process(v, null);
            }
            Engine.SendMessage(gameObject, "On" + action, new InputValue(value));
        }
    }
}
