using System;

namespace GraphicsEngine
{
    /// <summary>
    /// Base class of a back end's text object
    /// </summary>
    public abstract class GraphicsText : IDisposable
    {
        protected GraphicsTextProperties m_Properties;
        protected bool m_CursorBlink;
        private string m_Text;

        protected GraphicsText(GraphicsTextProperties props)
        {
            m_Properties = props;
        }

        /// <summary>
        /// The text; setting it lays the text out again
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                OnTextChanged();
            }
        }

        public bool Editing { get; set; }
        public int SelectionStart { get; private set; }
        public int SelectionLength { get; private set; }

        public void SetSelection(int start, int length)
        {
            SelectionStart = start;
            SelectionLength = length;
        }

        /// <summary>
        /// Keeps the selection inside the new text
        /// </summary>
        protected virtual void OnTextChanged()
        {
            int len = (object)m_Text != null ? m_Text.Length : 0;
            int start = Math.Min(SelectionStart, len);
            SetSelection(start, Math.Min(SelectionLength, len - start));
        }

        protected abstract int HitTestPosition(GraphicsVector2 v);

        public abstract void MoveUpDown(bool up);

        public abstract GraphicsVector2 GetDimensions();

        public void Dispose()
        {
            DisposeInternal();
        }

        /// <summary>
        /// Releases the text's resources
        /// </summary>
        protected virtual void DisposeInternal()
        {
            m_Text = null;
        }
    }
}
