/*
 * Slides an object between its starting local position and a point 1000 units away in the chosen
 * direction; Show and Hide only set the target, and Update eases toward it every frame.
 */
using UnityEngine;

public class TweenHide : MonoBehaviour
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    public Direction direction;
    public float speed;
  
    Vector3 originalPosition;
    Vector3 hidePosition;
    Vector3 position;
    public bool show;        

    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.localPosition;
        position = transform.localPosition;
        hidePosition = transform.localPosition;        
        if (direction == Direction.Up)
        {
            hidePosition.y += 1000;
        }
        else if (direction == Direction.Down)
        {
            hidePosition.y -= 1000;
        }
        else if (direction == Direction.Left)
        {
            hidePosition.x -= 1000;
        }
        else if (direction == Direction.Right)
        {
            hidePosition.x += 1000;
        }

        // Starting hidden snaps straight to the hidden spot, so nothing slides out during the
        // first frames.
        if (!show)
        {       
            position = hidePosition;
            transform.localPosition = position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (show)
        {
            // Each frame closes the fraction speed of the remaining gap, so motion depends on
            // frame rate and only approaches the target; Vector3.Lerp clamps speed to 0..1, so 1
            // snaps at once.
            position = Vector3.Lerp(position, originalPosition, speed);
        }
        else
        {
            position = Vector3.Lerp(position, hidePosition, speed);
        }
        

        transform.localPosition = position;

    }

    public void Hide()
    {
        show = false;
    }

    public void Show()
    {
        show = true;
    }
}
