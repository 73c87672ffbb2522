/*
 * Runs the join screen. It enables joining, keeps each joined player's object across scene loads,
 * and rewrites the text with every player's first device name. Each joined player's Start action
 * is hooked to OnStartPressed. The first Start press turns joining off, unhooks every active
 * player, and asks the game state controller to start the game. Frontend music starts in Start,
 * after BGMController has set its instance in Awake.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[RequireComponent(typeof(PlayerInputManager))]
public class FrontendUI : MonoBehaviour
{
    [SerializeField] private Text               m_TextField;
    [SerializeField] private AudioClip          m_FrontendBGM;

    private PlayerInputManager                  m_PlayerInputManager;

    private void OnPlayerJoined(PlayerInput input)
    {
        DontDestroyOnLoad(input.gameObject);
        
        // The whole list is rebuilt on each join, so the text always shows the header and then one
        // line per player, numbered from 1.
        var stringBuilder = new StringBuilder(@"Press Any Button To Join");

        var playerIndex = 0;
        foreach (var playerController in PlayerController.ActivePlayerControllers)
        {
            // Only the first paired device is shown for each player, and a player with no devices
            // makes First() throw.
            stringBuilder.Append($"\nPlayer {playerIndex + 1}: " + playerController.GetComponent<PlayerInput>().devices.First().displayName);
            ++playerIndex;
        }
        stringBuilder.Append($"\nPlayer {playerIndex + 1}: " + input.devices.First().displayName);
        
        input.currentActionMap["Start"].performed += OnStartPressed;
        
        m_TextField.text = stringBuilder.ToString();
    }

    private void OnStartPressed(InputAction.CallbackContext context)
    {
        // Joining is turned off before the game starts, so a button pressed during the scene load
        // cannot add another player.
        m_PlayerInputManager.DisableJoining();
        foreach (var playerController in PlayerController.ActivePlayerControllers)
        {
            // Unhooking every player stops a later Start press, for example in a level, from
            // calling StartGame again.
            playerController.GetComponent<PlayerInput>().currentActionMap["Start"].performed -= OnStartPressed;
        }
        GameStateController.Instance.StartGame();
    }

    private void Awake()
    {
        m_PlayerInputManager = GetComponent<PlayerInputManager>();
        m_PlayerInputManager.onPlayerJoined += OnPlayerJoined;
        
        m_PlayerInputManager.EnableJoining();
    }

    private void Start()
    {
        //! Need to call this as the singleton was set in awake, which gets called first.
        BGMController.Instance?.PlayMusic(m_FrontendBGM);
    }
}
