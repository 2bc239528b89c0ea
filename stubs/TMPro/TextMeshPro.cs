// Stand-in for TextMesh Pro's world-space text (TMPro), written for this project. A holder of text and colour.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }
    }
}
