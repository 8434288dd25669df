/*
 * Lets the player step a card count through 8, 12, 16, 20 and 24, shows it on a label, swaps the
 * main and help canvases, and quits on Escape. The count lives in a static field that other code
 * reads through getDifficulty, and the label is refreshed at Start and after each step.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIState : MonoBehaviour
{

    private enum NUMBER_OF_CARDS
    {
        EIGHT = 8,
        TWELVE = 12,
        SIXTEEN = 16,
        TWENTY = 20,
        TWENTYFOUR = 24
    }
    public Text card_label;
    /// <summary>
    /// Static, so every instance shares one value, and it keeps its value across scene loads; it
    /// starts at sixteen.
    /// </summary>
    private static NUMBER_OF_CARDS difficulty = NUMBER_OF_CARDS.SIXTEEN;
    public Canvas mainCanvas;
    public Canvas helpCanvas;
    void updateLabel()
    {
        card_label.text = (int)difficulty + " Cards";
    }

    public void increaseDifficulty()
    {
        // Moves up one size; at 24 the default case keeps the value, so further clicks stop there.
        switch (difficulty)
        {
            case NUMBER_OF_CARDS.EIGHT:
                difficulty = NUMBER_OF_CARDS.TWELVE;
                break;
            case NUMBER_OF_CARDS.TWELVE:
                difficulty = NUMBER_OF_CARDS.SIXTEEN;
                break;
            case NUMBER_OF_CARDS.SIXTEEN:
                difficulty = NUMBER_OF_CARDS.TWENTY;
                break;
            case NUMBER_OF_CARDS.TWENTY:
                difficulty = NUMBER_OF_CARDS.TWENTYFOUR;
                break;
            default:
                break;
        }
        updateLabel();
    }

    public void decreaseDifficulty()
    {
        // At 8 the default case keeps the value, so the count never drops below eight.
        switch (difficulty)
        {
            case NUMBER_OF_CARDS.TWELVE:
                difficulty = NUMBER_OF_CARDS.EIGHT;
                break;
            case NUMBER_OF_CARDS.SIXTEEN:
                difficulty = NUMBER_OF_CARDS.TWELVE;
                break;
            case NUMBER_OF_CARDS.TWENTY:
                difficulty = NUMBER_OF_CARDS.SIXTEEN;
                break;
            case NUMBER_OF_CARDS.TWENTYFOUR:
                difficulty = NUMBER_OF_CARDS.TWENTY;
                break;
            default:
                break;
        }
        updateLabel();
    }

    public static int getDifficulty()
    {
        return (int)difficulty;
    }

    public void clickHelp()
    {
        // Only one canvas is shown at a time; clickHelpBack makes the reverse two calls.
        mainCanvas.gameObject.SetActive(false);
        helpCanvas.gameObject.SetActive(true);
    }

    public void clickHelpBack()
    {
        mainCanvas.gameObject.SetActive(true);
        helpCanvas.gameObject.SetActive(false);
    }



    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

    }

    // Use this for initialization
    void Start()
    {
        updateLabel();
    }

}
