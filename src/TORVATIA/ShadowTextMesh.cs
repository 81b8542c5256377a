using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// A text with a drop shadow: the same text is written to the main mesh and to its shadow. The
    /// text is kept here too, so it can be read back while the meshes are hidden.
    /// </summary>
    public class ShadowTextMesh : MonoBehaviour
    {
        [SerializeField]
        private tk2dTextMesh textMesh;
        [SerializeField]
        private tk2dTextMesh shadowMesh;
        /// <summary>
        /// Width of one character in world units, used to measure the text.
        /// </summary>
        [SerializeField]
        private float charWidth = 0.3f;

        private string currentText = string.Empty;

        public string text
        {
            get { return currentText; }
        }

        public void setText(string newText)
        {
            currentText = newText ?? string.Empty;
            writeTo(textMesh);
            writeTo(shadowMesh);
        }

        /// <summary>
        /// Only the main mesh takes the colour; the shadow keeps its own.
        /// </summary>
        public void setText(string newText, Color color)
        {
            if (textMesh != null)
                textMesh.color = color;
            setText(newText);
        }

        /// <summary>
        /// The width of the text in world units: its characters times the width of one.
        /// </summary>
        public float getTextLenght()
        {
            return currentText.Length * charWidth;
        }

        private void writeTo(tk2dTextMesh mesh)
        {
            if (mesh == null)
                return;
            mesh.text = currentText;
            mesh.Commit();
        }
    }
}
