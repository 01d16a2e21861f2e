// Stand-in of the NGUI library, written for this project's calls: widgets, toggle (and UIToggledObjects for the prefabs), grid, button message, scroll view, NGUITools, NGUIMath.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopRight, Left, Center, Right, BottomRight }

	public Pivot pivot = Pivot.Center;

	public virtual int width { get; set; } = 100;
	public virtual int height { get; set; } = 100;
}

public class UILabel : UIWidget
{
	static readonly Regex codes = new Regex(@"\[([0-9A-Fa-f]{6}|-)\]");

	public int fontSize = 20;
	public Color effectColor = Color.white;
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	// Size follows the text as it shows (colour codes removed): characters x half the font size, lines x font size.
	string[] Lines { get { return codes.Replace(mText, "").Split('\n'); } }
	public override int width { get { return Lines.Max(l => l.Length) * fontSize / 2; } }
	public override int height { get { return Lines.Length * fontSize; } }
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	public Material material;
}

public class UISlider : MonoBehaviour
{
	public float value;
}

public class UIPanel : MonoBehaviour
{
	// Nothing is drawn, so there is nothing to rebuild.
	public void Refresh()
	{
	}
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}

public class UIButtonColor : MonoBehaviour
{
}

public class UICamera : MonoBehaviour
{
	// The object under the pointer; the host and tests set it.
	public static GameObject hoveredObject;
}

public class UIScrollView : MonoBehaviour
{
	Vector3 start;

	void Awake()
	{
		start = transform.localPosition;
	}

	public void ResetPosition()
	{
		transform.localPosition = start;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	Transform panel;
	Vector3 center;

	// Moves the panel above (this object's parent) so that the target comes to where the panel's centre first was.
	public void CenterOn(Transform target)
	{
		if (panel == null)
		{
			panel = transform.parent;
			center = panel.position;
		}
		panel.position = panel.position + (center - target.position);
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public Comparison<Transform> onCustomSort;
	int laidOut = -1;

	void Start()
	{
		Reposition();
	}

	// Children added or shown later are laid out again on the next frame.
	void Update()
	{
		if (Children().Count != laidOut)
		{
			Reposition();
		}
	}

	List<Transform> Children()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
		{
			if (t.parent == transform && t.gameObject.activeSelf)
			{
				list.Add(t);
			}
		}
		return list;
	}

	public void Reposition()
	{
		List<Transform> list = Children();
		if (onCustomSort != null)
		{
			list = list.OrderBy(t => t, Comparer<Transform>.Create(onCustomSort)).ToList();
		}
		for (int i = 0; i < list.Count; i++)
		{
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * i, 0f, z) : new Vector3(0f, 0f - cellHeight * i, z);
		}
		laidOut = list.Count;
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	// NGUI's older wiring, usable from a prefab: functionName(bool) is sent to eventReceiver on each change.
	public GameObject eventReceiver;
	public string functionName;
	bool on;
	bool started;

	public bool value { get { return started ? on : startsActive; } }

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	// As NGUI: the starting state is applied as a change, so onChange runs once for every toggle.
	void Start()
	{
		on = !startsActive;
		started = true;
		Set(startsActive);
	}

	// Every toggle here is grouped, so a click turns it on.
	void OnClick()
	{
		Set(true);
	}

	public void Set(bool state)
	{
		if (!started)
		{
			on = startsActive = state;
			return;
		}
		if (on == state)
		{
			return;
		}
		if (state)
		{
			foreach (UIToggle t in list.ToArray())
			{
				if (t != this && t.group == group)
				{
					t.Set(false);
				}
			}
		}
		on = state;
		UIToggle prev = current;
		current = this;
		EventDelegate.Execute(onChange);
		if (eventReceiver != null)
		{
			eventReceiver.SendMessage(functionName, on);
		}
		current = prev;
	}

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in list)
		{
			if (t.group == group && t.value)
			{
				return t;
			}
		}
		return null;
	}
}

// Shows `activate` while the toggle on the same object is on and hides it while off (the shop's tabs use it).
public class UIToggledObjects : MonoBehaviour
{
	public GameObject[] activate;

	void Awake()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		if (toggle != null)
		{
			toggle.onChange.Add(new EventDelegate(Toggle));
		}
	}

	void Toggle()
	{
		bool on = UIToggle.current.value;
		foreach (GameObject go in activate)
		{
			NGUITools.SetActive(go, on);
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		(target != null ? target : gameObject).SendMessage(functionName, gameObject);
	}
}

public static class NGUITools
{
	public static float soundVolume = 1f;

	// As NGUI: activating an object whose children are all inactive activates them too (older nested-state scheme).
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		List<Transform> kids = t.GetComponentsInChildren<Transform>(true).Where(c => c.parent == t).ToList();
		if (kids.Any(c => c.gameObject.activeSelf))
		{
			return;
		}
		foreach (Transform c in kids)
		{
			Activate(c);
		}
	}
}

public static class NGUIMath
{
	// World box around the active widgets under trans (rotation ignored; scale from localScale up the parents).
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			return new Bounds(trans.position, Vector3.zero);
		}
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			Vector3 s = Vector3.one;
			for (Transform t = w.transform; t != null; t = t.parent)
			{
				s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
			}
			int p = (int)w.pivot;
			float x0 = -(p % 3) * 0.5f * w.width;
			float y0 = -(2 - p / 3) * 0.5f * w.height;
			Vector3 a = w.transform.position + new Vector3(x0 * s.x, y0 * s.y, 0f);
			Vector3 b = a + new Vector3(w.width * s.x, w.height * s.y, 0f);
			min = new Vector3(Math.Min(min.x, Math.Min(a.x, b.x)), Math.Min(min.y, Math.Min(a.y, b.y)), Math.Min(min.z, a.z));
			max = new Vector3(Math.Max(max.x, Math.Max(a.x, b.x)), Math.Max(max.y, Math.Max(a.y, b.y)), Math.Max(max.z, a.z));
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
