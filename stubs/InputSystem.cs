// Stand-in for Unity's Input System package (no Unity on this machine): players join from the
// manager's prefab, each with its own actions, whose values and presses the host sets in place of a
// gamepad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
        public InputDevice(string displayName) { this.displayName = displayName; }

        public string displayName { get; }
    }

    public class InputAction
    {
        private object m_Value;
        private int m_PressedFrame = -1;

        public struct CallbackContext { }

        public event Action<CallbackContext> performed;

        /// <summary>
        /// True in the frame after a press only.
        /// </summary>
        public bool triggered => m_PressedFrame == Time.frameCount;

        public T ReadValue<T>() where T : struct => m_Value is T value ? value : default;

        /// <summary>
        /// Not Unity's: the host presses the button.
        /// </summary>
        public void Press()
        {
            m_PressedFrame = Time.frameCount + 1;
            performed?.Invoke(new CallbackContext());
        }

        /// <summary>
        /// Not Unity's: the host holds a stick or trigger at this value.
        /// </summary>
        public void Hold(object value) => m_Value = value;
    }

    public class InputActionMap
    {
        private readonly Dictionary<string, InputAction> m_Actions;

        public InputActionMap(IEnumerable<string> names) { m_Actions = names.ToDictionary(name => name, _ => new InputAction()); }

        // Throws KeyNotFoundException for a name the map lacks.
        public InputAction this[string actionNameOrId] => m_Actions[actionNameOrId];
    }

    public class PlayerInput : MonoBehaviour
    {
        /// <summary>
        /// Not Unity's: the names of the actions that the prefab's action asset holds.
        /// </summary>
        public string[] actionNames = new string[0];

        internal static (PlayerInputManager Manager, InputDevice Device) s_Joining;
        private PlayerInputManager m_JoinedBy;
        private InputDevice[] m_Devices = new InputDevice[0];

        public IReadOnlyList<InputDevice> devices => m_Devices;
        public InputActionMap currentActionMap { get; private set; }

        private void Awake()
        {
            currentActionMap = new InputActionMap(actionNames);
            (m_JoinedBy, var device) = s_Joining;
            s_Joining = default;
            if (device != null)
                m_Devices = new[] { device };
        }

        // The join is announced here, before the components after this one wake.
        private void OnEnable()
        {
            m_JoinedBy?.Announce(this);
            m_JoinedBy = null;
        }
    }

    public class PlayerInputManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        private bool m_Joining;

        public event Action<PlayerInput> onPlayerJoined;

        public void EnableJoining() => m_Joining = true;
        public void DisableJoining() => m_Joining = false;

        /// <summary>
        /// Makes a player from the prefab, paired with the device, while joining is on; else null.
        /// </summary>
        public PlayerInput JoinPlayer(InputDevice pairWithDevice = null)
        {
            if (!m_Joining)
                return null;
            PlayerInput.s_Joining = (this, pairWithDevice);
            return Instantiate(playerPrefab).GetComponent<PlayerInput>();
        }

        internal void Announce(PlayerInput player) => onPlayerJoined?.Invoke(player);
    }
}
