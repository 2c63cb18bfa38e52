/*
 * Holds references to the score label, the menu panel and the tutorial controller, filled from
 * outside.
 */
using UnityEngine;

public class GameUIController : MonoBehaviour
{
    public ScoreLabel scoreLabel;
    public MainBtnController mainBtnConroller;
    public TutorialController tutorialController;
}
