/*
 * Keeps two stacked TextMeshPro labels, an outline layer and a normal layer, showing the same
 * string, alignment and coloring. Update copies the public fields onto both labels every frame, in
 * edit mode too, so IsHighlight and isDisable only change fields and Update applies them. Font
 * size is not stored in a field, so FontSize writes to both labels directly and Update never
 * resets it.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class OutlineText : MonoBehaviour
{
    public TextMeshProUGUI TextMeshProOutline;
    public TextMeshProUGUI TextMeshProNormal;
    public string Text = "Nova String";
    public TextAlignmentOptions alignment = TextAlignmentOptions.Center;
    public VertexGradient gradient = new VertexGradient(Color.white, Color.white, Color.white, Color.white);
    private VertexGradient disabledColor = new VertexGradient(Color.gray, Color.gray, Color.gray, Color.gray);
    public void Update()
    {
        TextMeshProOutline.text = Text;
        TextMeshProNormal.text = Text;

        TextMeshProOutline.alignment = alignment;
        TextMeshProNormal.alignment = alignment;
        
        // Disabled takes precedence over highlighting and forces the gray gradient on. Otherwise
        // the gradient is shown only while colorGradient is set.
        if(isDisabled == false){
            TextMeshProOutline.enableVertexGradient = colorGradient;
            TextMeshProNormal.enableVertexGradient = colorGradient;
            TextMeshProOutline.colorGradient = gradient;
            TextMeshProNormal.colorGradient = gradient;
        }else{
            TextMeshProOutline.enableVertexGradient = true;
            TextMeshProNormal.enableVertexGradient = true;
            TextMeshProOutline.colorGradient = disabledColor;
            TextMeshProNormal.colorGradient = disabledColor;
        }
    }

    public void SetText(string text)
    {
        Text = text;
        TextMeshProOutline.text = Text;
        TextMeshProNormal.text = Text;
    }

    public void FontSize(float size){
        TextMeshProOutline.fontSize = size;
        TextMeshProNormal.fontSize = size;
    }

    /// <summary>
    /// Set through IsHighlight and read by Update on every frame.
    /// </summary>
    public bool colorGradient = false;
    internal void IsHighlight(bool highlight)
    {
        colorGradient = highlight;
    }

    public bool isDisabled = false;
    internal void isDisable(bool disabled)
    {
        isDisabled = disabled;
    }
}
