// Stand-in for Unity's UI and event system: plain holders of what the game shows, no drawing.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		string m_text = string.Empty;

		/// <summary>Counts the times the text was set, so that a host can show it again.</summary>
		public int version { get; private set; }

		public string text
		{
			get { return m_text; }
			set { m_text = value; ++version; }
		}
	}

	public class Image : Behaviour
	{
		public Color color = Color.white;
	}

	public class Button : Behaviour
	{
	}

	public class Scrollbar : Behaviour
	{
		public float size;
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>The namespace that Game.Play.cs imports; nothing in it is called.</summary>
	public class EventSystem : Behaviour
	{
	}
}
