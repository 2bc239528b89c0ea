// Stand-in for Unity's Input System (UnityEngine.InputSystem), written for this project.
// The host builds the input: new CallbackContext(phase, value) for an action callback; PlayerInput's
// currentControlScheme is settable; an InputActionAsset holds a list of actions, each with a list of bindings.
// Display names: a binding's displayName and shortDisplayName are set by the host; when unset, the long name is
// derived from the path's last segment, words split at capitals ("<Keyboard>/leftArrow" -> "Left Arrow"), and the
// short name falls back to the long one. Bindings carry no interactions, so DontIncludeInteractions changes nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public List<InputBinding> bindings { get; } = new List<InputBinding>();

        public string GetBindingDisplayString(InputBinding bindingMask, InputBinding.DisplayStringOptions options = 0)
        {
            bool longNames = (options & InputBinding.DisplayStringOptions.DontUseShortDisplayNames) != 0;
            List<string> names = new List<string>();
            foreach (InputBinding b in bindings)
            {
                if (bindingMask.Matches(b)) names.Add(longNames ? b.LongName() : b.shortDisplayName ?? b.LongName());
            }
            return string.Join(" | ", names);
        }

        public struct CallbackContext
        {
            private readonly object value;

            public CallbackContext(InputActionPhase phase, float value)
            {
                this.phase = phase;
                this.value = value;
            }

            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return (TValue)value;
            }
        }
    }

    public struct InputBinding
    {
        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1 << 0,
            DontIncludeInteractions = 1 << 2,
        }

        public string path { get; set; }
        // Control schemes this binding belongs to, separated by ';'.
        public string groups { get; set; }
        public string displayName { get; set; }
        public string shortDisplayName { get; set; }

        public static InputBinding MaskByGroup(string group)
        {
            return new InputBinding { groups = group };
        }

        // A mask without groups matches every binding; otherwise one of the binding's groups must be the mask's.
        internal bool Matches(InputBinding binding)
        {
            if (groups == null) return true;
            if (binding.groups == null) return false;
            foreach (string g in binding.groups.Split(';'))
            {
                if (string.Equals(g, groups, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        internal string LongName()
        {
            if (displayName != null) return displayName;
            string last = path.Substring(path.LastIndexOf('/') + 1);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < last.Length; i++)
            {
                if (i == 0) sb.Append(char.ToUpperInvariant(last[i]));
                else
                {
                    if (char.IsUpper(last[i])) sb.Append(' ');
                    sb.Append(last[i]);
                }
            }
            return sb.ToString();
        }
    }

    public class InputActionAsset : Object
    {
        public List<InputAction> actions { get; } = new List<InputAction>();

        // By name, ignoring case as Unity does; null when there is none.
        public InputAction FindAction(string actionNameOrId)
        {
            return actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        // Read-only in Unity (the device in use sets it); the host sets it here.
        public string currentControlScheme { get; set; }
    }
}
