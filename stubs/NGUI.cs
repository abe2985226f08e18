// Stand-in for NGUI, the UI toolkit the scripts' widgets come from: labels, sprites, textures,
// button events, tweens and the localization table. Only the members the scripts call.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIDragDropItem : MonoBehaviour
{
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	}

	void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}
}

/// <summary>Moves a value to its target over the duration, frame by frame.</summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration, elapsed;

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener, new()
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.elapsed = 0;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		// Every tween here runs once, linearly, on Time.deltaTime; NGUI's tweens also have a
		// delay, loop and ping-pong styles and an easing curve, which this stub lacks.
		float factor = duration <= 0 || elapsed >= duration ? 1 : elapsed / duration;
		Apply(factor);
		if (factor >= 1)
			enabled = false;
	}

	protected abstract void Apply(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}

	protected override void Apply(float factor) { transform.localPosition = from + (to - from) * factor; }
}

public class TweenScale : UITweener
{
	public Vector3 from, to;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}

	protected override void Apply(float factor) { transform.localScale = from + (to - from) * factor; }
}

public class TweenAlpha : UITweener
{
	public float from, to;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = widget == null ? 1 : widget.color.a;
		tween.to = alpha;
		return tween;
	}

	protected override void Apply(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color.a = from + (to - from) * factor;
	}
}

public static class Localization
{
	static Dictionary<string, string> table;

	/// <summary>The English text of the key from Resources/Localization.txt, or the key itself.</summary>
	public static string Get(string key)
	{
		if (table == null)
		{
			table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Localization") as TextAsset;
			// NGUI picks the column of the current language, while this stub has no language
			// choice and keeps all text after a line's first comma as the value.
			if (asset != null)
				foreach (string line in asset.text.Replace("\r", "").Split('\n'))
					if (line.Contains(",") && !line.StartsWith("KEY,"))
						table[line.Substring(0, line.IndexOf(','))] = line.Substring(line.IndexOf(',') + 1);
		}
		string text;
		return key != null && table.TryGetValue(key, out text) ? text : key;
	}
}
