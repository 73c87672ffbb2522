/*
 * Every frame, shows the win or lose message while the game state controller is in that sequence.
 * Both stay hidden when no controller exists.
 */
using UnityEngine;

public class GameUI : MonoBehaviour
{

    [SerializeField] private GameObject _winMessage;
    [SerializeField] private GameObject _loseMessage;

    private void Update()
    {
        _winMessage.SetActive(GameStateController.Instance?.InWinSequence ?? false);
        _loseMessage.SetActive(GameStateController.Instance?.InLoseSequence ?? false);
    }
}
