/*
 * Animates one memory card: it flips between its back and front sprites by squeezing its width to
 * zero and back, and it shrinks away when matched. The game controller sets card_id, shape_image
 * and controller, and drives the card through Flip and Destroy. The card reports clicks back
 * through cardClick and the end of each flip through flipFinish. A small state machine in Update
 * runs one animation at a time, counting animation_counter down or up by frame time.
 */
using UnityEngine;

public class cardBehavior : MonoBehaviour
{
    public int card_id;
    public Sprite card_front_image;
    public Sprite card_back_image;
    public Sprite shape_image;
    public game_controller controller; 
    public GameObject child_sprite_object;
    public AudioClip card_flip_audio;

    bool is_front_showing = false;
    GameObject child_sprite;
    AudioSource audioSource;

    enum State {
        NOT_FLIPPING, FLIP_SHRINK, FLIP_GROW, DESTROY_SHRINKING
    };

    State flip_state = State.NOT_FLIPPING;
    float animation_counter = 0f;
    static float FLIP_SPEED = 0.1f; //in seconds
    static float SHRINK_SPEED = 0.5f;

    void Start () {
        // Parented with worldPositionStays false, so the shape sits at the card's local origin and
        // is squeezed along with the card's scale during a flip.
        child_sprite = Instantiate(child_sprite_object, transform, false);
        child_sprite.GetComponent<SpriteRenderer>().sprite = shape_image;
        child_sprite.SetActive(false);
        audioSource = GetComponent<AudioSource> ();
    }

    // Update is called once per frame
    void Update () {
        if (flip_state == State.FLIP_SHRINK) {
            animation_counter -= Time.deltaTime;
            if (animation_counter > 0f) {
                transform.localScale = new Vector2 (animation_counter / FLIP_SPEED, 1f);
            }
            else {
                // The face swap happens at zero width, so the animation hides the change.
                if (is_front_showing) {
                    GetComponent<SpriteRenderer>().sprite = card_back_image;
                    child_sprite.SetActive(false);
                }
                else {
                    GetComponent<SpriteRenderer>().sprite = card_front_image;
                    child_sprite.SetActive(true);
                }
                is_front_showing = !is_front_showing;
                flip_state = State.FLIP_GROW;
            }
        }
        else if (flip_state == State.FLIP_GROW) {
            animation_counter += Time.deltaTime;
            if (animation_counter < FLIP_SPEED) {
                transform.localScale = new Vector2 (animation_counter / FLIP_SPEED, 1f);
            }
            else {
                transform.localScale = new Vector2 (1f, 1f);
                flip_state = State.NOT_FLIPPING;
                // Called once for every finished flip, so two cards flipping back produce two
                // calls.
                controller.flipFinish ();
            }
        }
        else if (flip_state == State.DESTROY_SHRINKING) {
            animation_counter -= Time.deltaTime;
            if (animation_counter > 0f) {
                transform.localScale = new Vector2 (animation_counter / SHRINK_SPEED, animation_counter / SHRINK_SPEED);
            }
            else {
                Destroy(gameObject);
            }

        }

    }

    void OnMouseDown () {
        // Clicks during any animation are ignored, including while the card shrinks away.
        if (flip_state == State.NOT_FLIPPING) {
            controller.cardClick (card_id);
        }
    }

    public void Flip () {
        animation_counter = FLIP_SPEED;
        flip_state = State.FLIP_SHRINK;
        audioSource.PlayOneShot (card_flip_audio);
    }

    /// <summary>
    /// The parameterless overload only starts the shrink animation; the Destroy(gameObject) call
    /// above resolves to Unity's Object.Destroy and removes the card.
    /// </summary>
    public void Destroy () {
        animation_counter = SHRINK_SPEED;
        flip_state = State.DESTROY_SHRINKING;
    }

}
