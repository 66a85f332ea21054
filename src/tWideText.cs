using UnityEngine;

/// <summary>
/// A text on a TextMesh. The string it is given is written to the mesh, wrapped at spaces so no line
/// is wider than m_wordWrapWidth (in world units) when that is set.
/// </summary>
public class tWideText : MonoBehaviour
{
	public float	m_wordWrapWidth = 0.0f;

	private string	m_string = null;

	void Awake()
	{
		// Until a string is set, the text the mesh was given is the string.
		if (m_string == null)
		{
			m_string = GetComponent<TextMesh>().text;
		}
	}

	public void SetString(string str)
	{
		m_string = (str != null) ? str : string.Empty;
		MakeMyString();
	}

	public void MakeMyString()
	{
		TextMesh textMesh = GetComponent<TextMesh>();
		if (m_string == null)
		{
			m_string = textMesh.text;
		}

		Renderer textRenderer = GetComponent<Renderer>();
		if (m_wordWrapWidth <= 0.0f || textRenderer == null)
		{
			textMesh.text = m_string;
			return;
		}

		// Each word goes on the current line unless that makes the line wider than the wrap width.
		string result = string.Empty;
		string[] paragraphs = m_string.Split('\n');
		for (int p = 0; p < paragraphs.Length; ++p)
		{
			string line = string.Empty;
			string[] words = paragraphs[p].Split(' ');
			for (int w = 0; w < words.Length; ++w)
			{
				string test = (line.Length == 0) ? words[w] : line + " " + words[w];
				textMesh.text = test;
				if (line.Length > 0 && textRenderer.bounds.size.x > m_wordWrapWidth)
				{
					result += line + "\n";
					line = words[w];
				}
				else
				{
					line = test;
				}
			}
			result += line;
			if (p < paragraphs.Length - 1)
			{
				result += "\n";
			}
		}
		textMesh.text = result;
	}
}
