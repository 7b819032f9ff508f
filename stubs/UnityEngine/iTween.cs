// Stands in for iTween (global namespace): the tween calls the scripts make, run as one component per tween on the target, as iTween does.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween on a GameObject, and the static calls that start them. A tween waits "delay" seconds,
/// then runs for "time" seconds (default 1) along "easetype" (default easeOutExpo), calling "onupdate" and
/// then "oncomplete" by name (SendMessage) on their targets ("onupdatetarget", "oncompletetarget"; default
/// the tweened object). A new move/scale/rotate/shake tween replaces a running one of the same kind on the object.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Easing curves (the ones used here and iTween's default).
	/// </summary>
	public enum EaseType
	{
		easeOutExpo,
		linear
	}

	private const float DEFAULT_TIME = 1f;
	private const float DEFAULT_DELAY = 0f;
	private const EaseType DEFAULT_EASE = EaseType.easeOutExpo;

	private enum Kind
	{
		MoveTo,
		MoveBy,
		ScaleTo,
		ScaleBy,
		RotateTo,
		RotateBy,
		ShakePosition,
		ShakeScale,
		ShakeRotation,
		ValueTo
	}

	private Hashtable m_args;
	private Kind m_kind;
	private float m_time;
	private float m_delay;
	private EaseType m_easeType;
	private bool m_isLocal;
	private bool m_isRunning;
	private bool m_disposed;
	private float m_runningTime;
	private float m_percentage;
	private Vector3 m_from;
	private Vector3 m_to;
	private Vector3 m_last;
	private Quaternion m_startRotation;
	private Color m_fromColor;
	private Color m_toColor;
	private bool m_isColor;
	private object m_updateValue;

	/// <summary>
	/// Builds the argument table from name/value pairs.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashTable = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			hashTable.Add(args[i], args[i + 1]);
		}
		return hashTable;
	}

	/// <summary>
	/// Moves to "position" (a Vector3 or Transform) or to "x"/"y"/"z"; "islocal" moves the local position.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveTo);
	}

	/// <summary>
	/// Moves by "amount" or "x"/"y"/"z" along the object's own axes.
	/// </summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveBy);
	}

	/// <summary>
	/// Scales the local scale to "scale" (a Vector3 or Transform) or to "x"/"y"/"z".
	/// </summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ScaleTo);
	}

	/// <summary>
	/// Multiplies the local scale by "amount" or "x"/"y"/"z".
	/// </summary>
	public static void ScaleBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ScaleBy);
	}

	/// <summary>
	/// Rotates to the Euler angles "rotation" or "x"/"y"/"z" (the short way round); "islocal" for local angles.
	/// </summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.RotateTo);
	}

	/// <summary>
	/// Rotates by "amount" or "x"/"y"/"z" in revolutions (1 = 360 degrees) around the object's own axes.
	/// </summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.RotateBy);
	}

	/// <summary>
	/// Shakes the position by up to "amount" or "x"/"y"/"z", dying away over the time, then puts it back.
	/// </summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakePosition);
	}

	/// <summary>
	/// Shakes the local scale by up to "amount" or "x"/"y"/"z", dying away over the time, then puts it back.
	/// </summary>
	public static void ShakeScale(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakeScale);
	}

	/// <summary>
	/// Shakes the rotation by up to "amount" or "x"/"y"/"z" degrees, dying away over the time, then puts it back.
	/// </summary>
	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.ShakeRotation);
	}

	/// <summary>
	/// Tweens a value "from" to "to" (float or Color), sending it to "onupdate" every frame.
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
		{
			Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
			return;
		}
		Launch(target, args, Kind.ValueTo);
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null || args == null)
		{
			return;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_args = args;
		tween.m_kind = kind;
		tween.m_time = args.Contains("time") ? ToFloat(args["time"]) : DEFAULT_TIME;
		tween.m_delay = args.Contains("delay") ? ToFloat(args["delay"]) : DEFAULT_DELAY;
		tween.m_easeType = args.Contains("easetype") && args["easetype"] is EaseType ? (EaseType)args["easetype"] : DEFAULT_EASE;
		tween.m_isLocal = args.Contains("islocal") && (bool)args["islocal"];
	}

	private static float ToFloat(object value)
	{
		return Convert.ToSingle(value);
	}

	private IEnumerator Start()
	{
		if (m_delay > 0f)
		{
			yield return new WaitForSeconds(m_delay);
		}
		TweenStart();
	}

	private void Update()
	{
		if (!m_isRunning)
		{
			return;
		}
		if (m_percentage < 1f)
		{
			Apply();
			CallBack("onupdate");
			m_runningTime += Time.deltaTime;
			m_percentage = m_runningTime / m_time;
		}
		else
		{
			TweenComplete();
		}
	}

	private void TweenStart()
	{
		if (m_disposed)
		{
			return;
		}
		GenerateTargets();
		ConflictCheck();
		m_isRunning = true;
	}

	private void TweenComplete()
	{
		m_isRunning = false;
		m_percentage = m_percentage > 0.5f ? 1f : 0f;
		Apply();
		if (m_kind == Kind.ValueTo)
		{
			CallBack("onupdate");
		}
		Dispose();
		CallBack("oncomplete");
	}

	private void Dispose()
	{
		m_disposed = true;
		m_isRunning = false;
		Destroy(this);
	}

	/// <summary>
	/// Stops a running tween of the same kind on this object (value tweens never conflict).
	/// </summary>
	private void ConflictCheck()
	{
		if (m_kind == Kind.ValueTo)
		{
			return;
		}
		foreach (iTween item in GetComponents<iTween>())
		{
			if (item != this && item.m_isRunning && item.m_kind == m_kind)
			{
				item.Dispose();
			}
		}
	}

	private void CallBack(string callbackType)
	{
		if (!m_args.Contains(callbackType))
		{
			return;
		}
		GameObject target = m_args.Contains(callbackType + "target") ? (GameObject)m_args[callbackType + "target"] : gameObject;
		if (target == null)
		{
			return;
		}
		object value = callbackType == "onupdate" && m_kind == Kind.ValueTo ? m_updateValue : m_args[callbackType + "params"];
		target.SendMessage((string)m_args[callbackType], value, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Reads "amount" or the "x"/"y"/"z" keys over a base vector.
	/// </summary>
	private Vector3 ReadAxes(Vector3 baseValue, string vectorKey)
	{
		Vector3 v = baseValue;
		if (vectorKey != null && m_args.Contains(vectorKey))
		{
			object o = m_args[vectorKey];
			if (o is Transform)
			{
				Transform t = (Transform)o;
				return vectorKey == "scale" ? t.localScale : vectorKey == "rotation" ? t.eulerAngles : t.position;
			}
			return (Vector3)o;
		}
		if (m_args.Contains("x"))
		{
			v.x = ToFloat(m_args["x"]);
		}
		if (m_args.Contains("y"))
		{
			v.y = ToFloat(m_args["y"]);
		}
		if (m_args.Contains("z"))
		{
			v.z = ToFloat(m_args["z"]);
		}
		return v;
	}

	private void GenerateTargets()
	{
		Transform t = transform;
		switch (m_kind)
		{
			case Kind.MoveTo:
				m_from = m_isLocal ? t.localPosition : t.position;
				m_to = ReadAxes(m_from, "position");
				break;
			case Kind.MoveBy:
				m_from = Vector3.zero;
				m_to = ReadAxes(Vector3.zero, "amount");
				m_last = Vector3.zero;
				break;
			case Kind.ScaleTo:
				m_from = t.localScale;
				m_to = ReadAxes(m_from, "scale");
				break;
			case Kind.ScaleBy:
				m_from = t.localScale;
				m_to = Vector3.Scale(m_from, ReadAxes(Vector3.one, "amount"));
				break;
			case Kind.RotateTo:
				m_from = m_isLocal ? t.localEulerAngles : t.eulerAngles;
				m_to = ReadAxes(m_from, "rotation");
				m_to = new Vector3(Clerp(m_from.x, m_to.x, 1f), Clerp(m_from.y, m_to.y, 1f), Clerp(m_from.z, m_to.z, 1f));
				break;
			case Kind.RotateBy:
				m_from = Vector3.zero;
				m_to = ReadAxes(Vector3.zero, "amount") * 360f;
				m_last = Vector3.zero;
				break;
			case Kind.ShakePosition:
				m_from = m_isLocal ? t.localPosition : t.position;
				m_to = ReadAxes(Vector3.zero, "amount");
				break;
			case Kind.ShakeScale:
				m_from = t.localScale;
				m_to = ReadAxes(Vector3.zero, "amount");
				break;
			case Kind.ShakeRotation:
				m_startRotation = t.rotation;
				m_to = ReadAxes(Vector3.zero, "amount");
				break;
			case Kind.ValueTo:
				m_isColor = m_args["from"] is Color;
				if (m_isColor)
				{
					m_fromColor = (Color)m_args["from"];
					m_toColor = (Color)m_args["to"];
				}
				else
				{
					m_from = new Vector3(ToFloat(m_args["from"]), 0f, 0f);
					m_to = new Vector3(ToFloat(m_args["to"]), 0f, 0f);
				}
				break;
		}
	}

	private void Apply()
	{
		Transform t = transform;
		Vector3 v = new Vector3(Ease(m_from.x, m_to.x, m_percentage), Ease(m_from.y, m_to.y, m_percentage), Ease(m_from.z, m_to.z, m_percentage));
		float diminish = 1f - m_percentage;
		switch (m_kind)
		{
			case Kind.MoveTo:
				if (m_isLocal)
				{
					t.localPosition = v;
				}
				else
				{
					t.position = v;
				}
				break;
			case Kind.MoveBy:
				t.position = t.position + t.rotation * (v - m_last);
				m_last = v;
				break;
			case Kind.ScaleTo:
			case Kind.ScaleBy:
				t.localScale = v;
				break;
			case Kind.RotateTo:
				if (m_isLocal)
				{
					t.localRotation = Quaternion.Euler(v);
				}
				else
				{
					t.rotation = Quaternion.Euler(v);
				}
				break;
			case Kind.RotateBy:
				t.localRotation = t.localRotation * Quaternion.Euler(v - m_last);
				m_last = v;
				break;
			case Kind.ShakePosition:
				if (m_isLocal)
				{
					t.localPosition = m_from + RandomShake(diminish);
				}
				else
				{
					t.position = m_from + RandomShake(diminish);
				}
				break;
			case Kind.ShakeScale:
				t.localScale = m_from + RandomShake(diminish);
				break;
			case Kind.ShakeRotation:
				t.rotation = m_startRotation * Quaternion.Euler(RandomShake(diminish));
				break;
			case Kind.ValueTo:
				if (m_isColor)
				{
					m_updateValue = m_percentage >= 1f ? m_toColor : new Color(
						Ease(m_fromColor.r, m_toColor.r, m_percentage),
						Ease(m_fromColor.g, m_toColor.g, m_percentage),
						Ease(m_fromColor.b, m_toColor.b, m_percentage),
						Ease(m_fromColor.a, m_toColor.a, m_percentage));
				}
				else
				{
					m_updateValue = m_percentage >= 1f ? m_to.x : v.x;
				}
				break;
		}
	}

	private Vector3 RandomShake(float diminish)
	{
		return new Vector3(
			UnityEngine.Random.Range(-m_to.x * diminish, m_to.x * diminish),
			UnityEngine.Random.Range(-m_to.y * diminish, m_to.y * diminish),
			UnityEngine.Random.Range(-m_to.z * diminish, m_to.z * diminish));
	}

	private float Ease(float start, float end, float value)
	{
		if (m_easeType == EaseType.linear)
		{
			return Mathf.Lerp(start, end, value);
		}
		end -= start;
		return end * (-(float)Math.Pow(2.0, -10.0 * value) + 1f) + start;
	}

	/// <summary>
	/// Angle interpolation the short way round (iTween's clerp).
	/// </summary>
	private static float Clerp(float start, float end, float value)
	{
		float min = 0f;
		float max = 360f;
		float half = Mathf.Abs((max - min) * 0.5f);
		if ((end - start) < -half)
		{
			return start + ((max - start) + end) * value;
		}
		if ((end - start) > half)
		{
			return start - ((max - end) + start) * value;
		}
		return start + (end - start) * value;
	}
}
