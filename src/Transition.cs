/*
 * Draws a full-screen wipe on an overlay canvas: two bars close from top and bottom to the middle,
 * then a centre bar opens, optionally holding a thin band with an animated title. DoTransition
 * allows only one at a time through latestTransition, builds the canvas on a new GameObject that
 * survives scene loads, and runs callback1 at half a second, when the screen is covered. With a
 * title, the timer later runs backwards, and callback2 runs when it passes the same point. Pause
 * and Resume freeze and restart the timer, and each title character animates itself through a
 * TransitionChar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Transition : MonoBehaviour {

    /// <summary>
    /// Seconds of progress; it counts up, or down on the return pass when there is a title.
    /// </summary>
    private float timer;

    /// <summary>
    /// 1 while moving forward; set to -1 only for the return pass of a titled transition.
    /// </summary>
    private int direction = 1;

    /// <summary>
    /// Starts true; Pause clears it and Resume sets it again.
    /// </summary>
    private bool isTransitioning = true;

    /// <summary>
    /// cb1 runs on the forward crossing of 0.5 and cb2 on the backward crossing.
    /// </summary>
    private Action cb1, cb2;

    private string title = string.Empty;

    private RectTransform shadow, top, bottom;

    private GameObject textObj;

    private bool hasText;

    /// <summary>
    /// Holds the timer value from the last frame, so each threshold fires only on the frame the
    /// timer crosses it.
    /// </summary>
    private float prevTimer;

    private List<TransitionChar> transitionChars = new List<TransitionChar>();

    private const float TITLE_DURATION = 2f;

    /// <summary>
    /// Half the height of the title band, as a fraction of the screen: 0.5 ± 0.04 gives 0.46 to
    /// 0.54.
    /// </summary>
    private const float TITLE_HEIGHT = 0.04f;

    /// <summary>
    /// How far the shadow bar reaches past the top bar, as a fraction of the screen.
    /// </summary>
    private const float SHADOW_OFFSET = 0.008f;

    public static bool DoTransition(Action callback1 = null, Action callback2 = null) {
        return DoTransition(string.Empty, callback1, callback2);
    }

    /// <summary>
    /// Unity objects compare equal to null once destroyed, so this slot frees up when the running
    /// transition destroys itself.
    /// </summary>
    private static Transition latestTransition;

    /**
     * returns whether transition was previously able to be run
     */
    public static bool DoTransition(string text, Action callback1 = null, Action callback2 = null) {
        // While a transition is running, nothing is created and the callbacks given here never
        // run.
        if (latestTransition == null) {
            GameObject g = new GameObject("Transition");
            Transition transition = g.AddComponent<Transition>();
            transition.title = text;
            transition.cb1 = callback1;
            transition.cb2 = callback2;
            transition.SetUp();
            latestTransition = transition;
            return true;
        } else {
            return false;
        }
    }

    public void SetUp() {
        hasText = title != string.Empty;
        Canvas canvas = gameObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // A high sorting order draws the overlay above canvases with a lower order.
        canvas.sortingOrder = 1000;
        CanvasScaler scaler = gameObject.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.matchWidthOrHeight = 1f;
        // With match set to 1, the canvas scales by screen height against a reference height of
        // 300.
        scaler.referenceResolution = Vector2.one * 300f;
        // Shadow is added first, so it is drawn behind the top and bottom bars.
        shadow = AddObj("Shadow", Colors.green2.darker.color);
        top = AddObj("Top", Colors.green2.brighter.color);
        bottom = AddObj("Bottom", Colors.green2.brighter.color);

        if (hasText) {
            textObj = new GameObject("Text");
            textObj.transform.parent = transform;
            RectTransform textRect = textObj.AddComponent<RectTransform>();
            SetHeight(textRect, 0.46f, 0.54f);
            textRect.anchoredPosition3D = Vector3.zero;
            textRect.sizeDelta = Vector2.zero;
            textObj.AddComponent<HorizontalLayoutGroup>();
            ContentSizeFitter fitter = textObj.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            // Each character gets an invisible base Text for layout width, four hidden shadow
            // copies along a diagonal, a white front, and a clip image with its own material copy,
            // so each character's progress is independent.
            foreach (char c in title) {
                GameObject charObj = new GameObject("char");
                charObj.transform.parent = textObj.transform;
                charObj.AddComponent<RectTransform>();
                Text text = charObj.AddComponent<Text>();
                text.text = c.ToString();
                text.font = Materials.self.arial;
                text.alignment = TextAnchor.MiddleCenter;
                text.fontSize = 20;
                text.color = new Color(0f, 0f, 0f, 0f);
                GameObject[] shadows = new GameObject[4];
                for (int i = 0; i < shadows.Length; i++) {
                    GameObject shad = new GameObject("shadow");
                    shad.transform.parent = charObj.transform;
                    RectTransform rect = shad.AddComponent<RectTransform>();
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    // Offsets are (i - 2) × (-0.4, 0.4): i = 0 gives (0.8, -0.8) and i = 3 gives
                    // (-0.4, 0.4).
                    rect.anchoredPosition3D = new Vector2(-0.4f, 0.4f) * (i - 2);
                    rect.sizeDelta = Vector2.zero;
                    Text shadowText = shad.AddComponent<Text>();
                    shadowText.text = c.ToString();
                    shadowText.font = Materials.self.arial;
                    shadowText.alignment = TextAnchor.MiddleCenter;
                    shadowText.fontSize = 20;
                    shadowText.color = Colors.green2.darker.color;
                    shad.SetActive(false);
                    shadows[i] = shad;
                }
                GameObject frontObj = new GameObject("front");
                frontObj.transform.parent = charObj.transform;
                RectTransform front = frontObj.AddComponent<RectTransform>();
                front.anchorMin = Vector2.zero;
                front.anchorMax = Vector2.one;
                front.anchoredPosition3D = new Vector2(0.8f, -0.8f);
                front.sizeDelta = Vector2.zero;
                Text frontText = frontObj.AddComponent<Text>();
                frontText.text = c.ToString();
                frontText.font = Materials.self.arial;
                frontText.alignment = TextAnchor.MiddleCenter;
                frontText.fontSize = 20;
                frontText.color = Color.white;
                GameObject mask = new GameObject("charclip");
                mask.transform.parent = charObj.transform;
                RectTransform maskTransform = mask.AddComponent<RectTransform>();
                maskTransform.anchorMin = Vector2.zero;
                maskTransform.anchorMax = Vector2.one;
                maskTransform.anchoredPosition3D = Vector3.zero;
                maskTransform.sizeDelta = Vector2.right;
                Image image = mask.AddComponent<Image>();
                Material mat = new Material(Materials.self.transitionTextClip);
                image.material = mat;
                transitionChars.Add(new TransitionChar(mat, front, shadows));
            }
            // Stays hidden until the screen is covered on the forward pass.
            textObj.SetActive(false);
        }
        // Keeps the overlay alive across the scene loads its callbacks start.
        DontDestroyOnLoad(gameObject);
    }

    private RectTransform AddObj(string name, Color color) {
        GameObject g = new GameObject(name);
        g.transform.parent = transform;
        RectTransform rect = g.AddComponent<RectTransform>();
        // Bars start with zero height; Update gives them their size.
        SetHeight(rect, 0f, 0f);
        rect.anchoredPosition3D = Vector3.zero;
        rect.sizeDelta = Vector2.zero;

        Image image = g.AddComponent<Image>();
        image.color = color;

        return rect;
    }

    public static void Pause() {
        if (latestTransition != null) {
            latestTransition.isTransitioning = false;
        }
    }

    public static void Resume() {
        if (latestTransition != null) {
            latestTransition.isTransitioning = true;
        }
    }

    private void SetHeight(RectTransform r, float start, float end) {
        r.anchorMin = new Vector2(0f, start);
        r.anchorMax = new Vector2(1f, end);
    }

	// Update is called once per frame
	void Update () {
        if (isTransitioning) {
            timer += Time.deltaTime * direction;
            // On the forward crossing, the timer is clamped to 0.5, which drops any overshoot from
            // a long frame before the callback runs.
            if (direction == 1 && timer >= 0.5 && prevTimer < 0.5) {
                if (cb1 != null) {
                    timer = 0.5f;
                    cb1();
                }
                if (textObj != null) {
                    textObj.SetActive(true);
                }
            }
            if (direction == -1 && timer <= 0.5 && prevTimer > 0.5) {
                if (cb2 != null) {
                    timer = 0.5f;
                    cb2();
                }
                if (textObj != null) {
                    textObj.SetActive(false);
                }
            }
            // A titled transition holds until 3 seconds, then restarts at 1.3 going backwards. It
            // keeps the band until 1, passes 0.5 (cb2, text hidden), and ends at 0.
            if (hasText && direction == 1 && timer >= TITLE_DURATION + 1f && prevTimer < TITLE_DURATION + 1f) {
                direction = -1;
                timer = 1.3f;
                foreach (TransitionChar transitionChar in transitionChars) {
                    transitionChar.Reverse();
                }
            }
            prevTimer = timer;
            // A titled transition ends when the timer reaches 0 on the way back; an untitled one
            // ends at 3.5.
            if ((timer <= 0f && hasText) || (timer >= 3.5 && !hasText)) {
                Destroy(gameObject);
            } else {
                float t = timer;

                float closeProgress;
                // Closing phase: for example, t = 0.25 gives progress 0.5 before easing.
                if (t < 0.5) {
                    closeProgress = t * 2f;
                    closeProgress = Ease.In(closeProgress);
                    SetHeight(top, Mathf.Lerp(1f + SHADOW_OFFSET, 0.5f, closeProgress), 1f);
                    SetHeight(bottom, 0f, Mathf.Lerp(0f, 0.5f, closeProgress));
                    SetHeight(shadow, Mathf.Lerp(1f, 0.5f - SHADOW_OFFSET, closeProgress), 1f);
                } else if (t < 1f) {
                    float prog = t * 2f - 1f;
                    prog = Ease.Out(prog);
                    float half = hasText ? TITLE_HEIGHT : 0f;
                    float start = Mathf.Lerp(0f, 0.5f - half, prog);
                    float end = 1f - start;
                    SetHeight(top, start, end);
                    SetHeight(bottom, -1f, -1f);
                    SetHeight(shadow, start - SHADOW_OFFSET, end);
                } else if (t < 3f) {
                    if (hasText) {
                        float start = 0.5f - TITLE_HEIGHT;
                        float end = 0.5f + TITLE_HEIGHT;
                        SetHeight(top, start, end);
                        SetHeight(bottom, -1f, -1f);
                        SetHeight(shadow, start - SHADOW_OFFSET, end);
                    } else {
                        // Without a title, the timer jumps to 3.5 so the next frame destroys the
                        // overlay.
                        timer = 3.5f;
                    }
                }
            }

            foreach (TransitionChar transitionChar in transitionChars) {
                transitionChar.Update();
            }
        }
	}
}

/// <summary>
/// Animates one title character: a clip reveal, a diagonal slide of the front, and shadows
/// switching on one by one.
/// </summary>
public class TransitionChar {

    private float timer;

    private int direction = 1;

    private Material mat;

    private RectTransform front;

    private GameObject[] shadow;

    public TransitionChar(Material mat, RectTransform front, GameObject[] shadow) {
        // A random negative start staggers the characters; at 3 units a second, each waits between
        // 1/3 and 2/3 of a second before it shows.
        timer = UnityEngine.Random.Range(-2f, -1f);
        this.mat = mat;
        this.front = front;
        this.shadow = shadow;
    }

    public void Reverse() {
        direction = -1;
        // The countdown starts at a random value between 1 and 2, so the characters hide at
        // staggered times.
        timer = UnityEngine.Random.Range(1f, 2f);
    }

    public void Update() {
        if (direction != 0) {
            timer += Time.deltaTime * direction * 3f;
            // Direction 0 freezes the character once its timer passes 1 going forward or drops
            // below 0 going back.
            if ((timer > 1f && direction == 1) || (timer < 0f && direction == -1)) {
                direction = 0;
            }
            // The clip is full at timer 2/3, and the slide runs from timer 1/3 to 1. For example,
            // timer 0.5 gives clip 0.75 and slide 0.25.
            float clipProgress = Mathf.Clamp01(timer * 1.5f);
            float slideProgress = Mathf.Clamp01(timer * 1.5f - 0.5f);
            mat.SetFloat(Materials.self.progressId, clipProgress);
            // The front moves from (0.8, -0.8) at slide 0 to (-0.8, 0.8) at slide 1.
            front.anchoredPosition3D = new Vector2(-0.8f, 0.8f) * (slideProgress * 2f - 1f);
            for (int i = 0; i < shadow.Length; i++) {
                // With four shadows, shadow i shows once slide exceeds i / 5; for example, slide
                // 0.5 shows shadows 0, 1 and 2.
                bool active = i < slideProgress * (shadow.Length + 1);
                shadow[i].SetActive(active);
            }
        }
    }
}
