/*
 * Flips a UI Image through a sprite array on a timer, either looping forever, looping a fixed
 * number of times or making one pass, and hides the object when a counted or single run ends. Play
 * turns the shared animate flag on, Pause and Stop turn it off, and Sprites swaps the frame set.
 * Update does the stepping each frame, after waiting out delayStart and any sleep between loops.
 * alreadyPlayed makes repeat Play calls do nothing unless forceReset is passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDElementAnim : MonoBehaviour
{
	public Sprite[] sprites;
	public float speed = 0.016f;
	public bool autostart = true;
	Sprite original;
	int current;
	int playTimes = -1;
	float timer;
	Image image;
	public float delayStart;
	bool playOnce;
	bool animate;
	bool alreadyPlayed;
	public float sleepInLoop;
	float sleepController;

	void Start()
	{
		timer = speed;
		image = GetComponent<Image>();
		if (autostart) { animate = true; }
	}

	public void Play(bool playOnce = false, bool forceReset = false)
	{
		// Only the first call takes effect; later calls need forceReset, which also rewinds to
		// frame 0.
		if (!alreadyPlayed || forceReset)
		{
			alreadyPlayed = true;
			gameObject.SetActive(true);
			this.playOnce = playOnce;
			autostart = true;
			animate = true;
			if (forceReset)
				current = 0;
		}
	}

	/// <summary>
	/// Infinite repeat: leave playTimes blank
	/// </summary>
	/// <param name="playTimes"></param>
	/// <param name="forceReset"></param>
	public void Play(int playTimes = -1, bool forceReset = false)
	{
		if (!alreadyPlayed || forceReset)
		{
			alreadyPlayed = true;
			gameObject.SetActive(true);
			playOnce = false;
			this.playTimes = playTimes; // Keep at default or set if different value
			autostart = true;
			animate = true;
			if (forceReset)
				current = 0;
		}
	}

	public void Sprites(Sprite[] sprites, Sprite original = null)
	{
		if (image == null)
		{
			image = GetComponent<Image>();
		}
		this.sprites = sprites;
		image.sprite = sprites[0];
		if (original != null)
		{
			// When original is given, it is shown instead of the first frame and remembered for
			// PauseToOriginal.
			image.sprite = original;
			this.original = original;
		}
		image.SetNativeSize();
	}

	public void Pause()
	{
		animate = false;
	}

	public void PauseToOriginal()
	{
		animate = false;
		if (original != null)
		{
			image.sprite = original;
		}
	}

	public void Stop()
	{
		if (animate)
		{
			animate = false;
			current = 0;
			image.sprite = sprites[current];
		}
	}

	void Update()
	{
		if (animate)
		{
			if (delayStart > 0)
			{
				delayStart -= Time.deltaTime;
				return;
			}
			if (sleepController > 0)
			{
				sleepController -= Time.deltaTime;
				return;
			}
			timer -= Time.deltaTime;
			// A frame advances each time speed seconds run out, so the default 0.016 gives about
			// one new sprite per frame at 60 fps.
			if (timer < 0)
			{
				current++;
				if (current > sprites.Length - 1)
				{
					// With playTimes 2, the first wrap leaves 1, and the second reaches 0 and
					// hides the object.
					if (playTimes > 0)
					{
						current = 0;
						playTimes--;
						if (playTimes == 0) gameObject.SetActive(false);
					}
					else if (!playOnce)
					{
						current = 0;
						if (sleepInLoop > 0)
							sleepController = sleepInLoop;
					}
					else
					{
						current = 0;
						gameObject.SetActive(false);
					}
				}
				if (sprites[current] != null)
				{
					image.sprite = sprites[current];
					image.SetNativeSize();
					image.color = Color.white;
				}
				else
				{
					// A null slot shows as a fully transparent frame instead of keeping the
					// previous sprite.
					image.color = new Color(0, 0, 0, 0);
				}
				timer = speed;
			}
		}
	}
}
