/*
 * Runs a pair-matching round: it deals shuffled pairs of card images into a grid, fits the camera
 * to it, and decides what each card click does. Cards report clicks through cardClick and finished
 * flips through flipFinish. Together with the timers in Update, these move a single state value
 * through flipping one card, flipping a second and pausing, then either removing a matched pair or
 * flipping both back. When every dealt card is matched, the victory canvas appears after a short
 * pause. Pressing Escape returns to the start menu scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class game_controller : MonoBehaviour
{
    public List<Sprite> cardImages;
    public cardBehavior cardPrefab;
    public Camera myCamera;
    public Canvas victoryCanvas;
    public AudioClip cardMatchAudio;
    public AudioClip victoryFanfareAudio;

    List<cardBehavior> cards;
    AudioSource audioSource;
    int first_flipped_card = -1;
    int second_flipped_card = -1;
    int score = 0;
    float wait_timer;
    float cardX = 2.5f;
    float cardY = -3.5f;

    enum State {
        NoCardFlipped, OneCardFlipping, OneCardFlipped, TwoCardFlipping, TwoCardFlipped,
        Flipping2Back, Flipping1Back, PreVictory, Victory
    };

    State currentState = State.NoCardFlipped;

    void Start () {
        spawnCards (UIState.getDifficulty());
        audioSource = GetComponent<AudioSource> ();
    }

    // Update is called once per frame
    void Update () {
        if (currentState == State.TwoCardFlipped) {
            wait_timer -= Time.deltaTime;
            if (wait_timer < 0f) {
                if (isMatch ()) {
                    cardMatch ();
                }
                else {
                    // No match: both cards flip back, and the state must see two flipFinish calls
                    // before clicks are accepted again.
                    cards [first_flipped_card].Flip ();
                    cards [second_flipped_card].Flip ();
                    currentState = State.Flipping2Back;
                }
            }
        }
        if (currentState == State.PreVictory) {
            wait_timer -= Time.deltaTime;
            if (wait_timer < 0f) {
                victoryCanvas.gameObject.SetActive (true);
                currentState = State.Victory;
                audioSource.PlayOneShot (victoryFanfareAudio);
            }
        }

        if (Input.GetKeyDown (KeyCode.Escape)) {
            goBackClick ("start_menu");
        }
    }

    public void spawnCards (int numberOfCards) {
        List<int> card_ids = new List<int> ();
        int numCards = numberOfCards / 2;
        // Selection sampling: each image id is kept with a chance of numCards over the images not
        // yet considered, so distinct images are chosen in ascending order. For example, with 6
        // images and 8 cards, id 0 is kept when r, drawn from 0 to 5, is below 4.
        for (int id = 0; numCards > 0; id++) { //random algorithm to select cards
            int r = Random.Range (0, cardImages.Count - id);
            if (r < numCards) {
                card_ids.Add (id);
                card_ids.Add (id);
                numCards--;
            }
        }

        cards = new List<cardBehavior> ();

        for (int i = 0; i < card_ids.Count; i++) {
            cardBehavior new_card = Instantiate (cardPrefab);
            new_card.shape_image = cardImages [card_ids [i]];
            cards.Add (new_card);
        }

        //knuth shuffle
        int n = cards.Count;
        while (n > 1) {
            n--;
            int k = Random.Range (0, n + 1);
            cardBehavior value = cards [k];
            cards [k] = cards [n];
            cards [n] = value;
        }

        for (int i = 0; i < cards.Count; i++) {
            cardBehavior c = cards [i];
            // card_id is the index after shuffling, and both cardClick and the grid layout use
            // that index.
            c.card_id = i;
            c.controller = this;
            c.transform.position = getPosition(i, cards.Count);
        }

        resizeCamera();
    }

    void resizeCamera () {
        Vector2 first_position = cards [0].transform.position;
        Vector2 last_position = cards [cards.Count - 1].transform.position;
        myCamera.transform.position = new Vector3 ((last_position.x + first_position.x) / 2,
            (last_position.y + first_position.y) / 2, -10f);  

        // orthographicSize is half the visible height. The grid width plus a card margin on each
        // side is therefore halved and converted to a height by the screen aspect.
        float side = ((last_position.x - first_position.x) + cardX * 2) * Screen.height / Screen.width * 0.5f; 
        float height = (first_position.y - last_position.y - cardY * 2) /2 ; 
        // Example: 12 cards in 3 columns end at (5, -10.5). Height is (10.5 + 7) / 2 = 8.75, and
        // on a 16:9 landscape screen side is 10 × 0.5625 × 0.5 ≈ 2.81, so 8.75 is used.
        myCamera.orthographicSize = Mathf.Max (height, side);
    }

    int numberOfCols (int numberOfCards) {
        int cols = 4;
        if (numberOfCards == 8) {
            return 2;
        }
        if (numberOfCards == 12) {
            return 3;
        }
        return cols;
    }

    int numberOfRows (int numberOfCards) {
        int cols = numberOfCols (numberOfCards);
        return numberOfCards / cols;
    }

    Vector2 getPosition (int cardId, int numberOfCards) {
        int cols = numberOfCols (numberOfCards);
        // Row-major layout: with 12 cards and 3 columns, card 5 lands at (5, -3.5).
        return new Vector2 (cardX * (cardId % cols), cardY * (cardId / cols));
    }

    public void cardClick (int cardId) {
        switch (currentState) {
        // Only the two settled states accept clicks, so clicks during flips, pauses or victory do
        // nothing.
        case State.NoCardFlipped:
            cards [cardId].Flip ();
            first_flipped_card = cardId;
            currentState = State.OneCardFlipping;
            break;
        case State.OneCardFlipped: // can't flip the same card twice
            if (cardId == first_flipped_card) { 
                break; 
            }
            cards [cardId].Flip ();
            second_flipped_card = cardId;
            currentState = State.TwoCardFlipping;
            break;
        }
    }

    public void playAgainClick () {
        if (currentState == State.Victory) {
            spawnCards (UIState.getDifficulty());
            score = 0;
            currentState = State.NoCardFlipped;
            victoryCanvas.gameObject.SetActive (false);
        }
    }

    public void goBackClick (string level) {
        SceneManager.LoadScene(level);
    }


    public void flipFinish () {
        switch (currentState) {
        case State.OneCardFlipping:
            currentState = State.OneCardFlipped;
            break;
        case State.TwoCardFlipping:
            currentState = State.TwoCardFlipped;
            if (isMatch ()) {
                // A match waits half a second before removal, while a miss stays visible for a
                // full second.
                wait_timer = 0.5f;
            }
            else {
                wait_timer = 1f;
            }
            break;
        case State.Flipping2Back:
            currentState = State.Flipping1Back;
            break;
        case State.Flipping1Back:
            currentState = State.NoCardFlipped;
            break;
        }
    }

    void cardMatch () {
        score += 2;
        cards [first_flipped_card].Destroy ();
        cards [second_flipped_card].Destroy ();
        // The pair's shrink animations do not report back, so the state returns to NoCardFlipped
        // at once.
        currentState = State.NoCardFlipped;
        if (score == cards.Count) {
            currentState = State.PreVictory;
            wait_timer = 0.5f;
        }
        audioSource.PlayOneShot (cardMatchAudio);
    }

    bool isMatch () {
        // Compares the sprite references each card was given; both cards of a pair get theirs from
        // the same cardImages entry.
        return cards [first_flipped_card].shape_image == cards [second_flipped_card].shape_image;
    }

}
