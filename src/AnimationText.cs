/*
 * Reveals a TextMeshPro label one character at a time. Start stores the authored text and blanks
 * the label, then Update appends the next character whenever a per-character countdown runs out,
 * so the string fills in over about `time` seconds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AnimationText : MonoBehaviour
{
    public TextMeshProUGUI textMeshPro;
    private string fulltext;
    private int currentChar;
    private bool animate;
    public bool autoStart = true;

    public float time = 3.0f;
    private float timer;
    private string currentText = "";

    void Start()
    {
        fulltext = textMeshPro.text;
        currentText = "";
        textMeshPro.text = "";
        animate = autoStart;
        // Spreads `time` evenly over the characters; for example, 3 seconds over 12 characters
        // gives 0.25 seconds each.
        timer = time / fulltext.Length;
    }

    private void Update()
    {
        if(animate == true){
            timer -= Time.deltaTime;
            if(timer <= 0){
                timer = time / fulltext.Length;
                currentText += fulltext[currentChar];
                textMeshPro.text = currentText;
                currentChar++;

                if(currentChar >= fulltext.Length){
                    animate = false;
                }
            }
        }
    }
}
