// Stand-in for the iTween tweening library, written from the scripts' calls. Each call adds its own
// iTween component to the target, which runs the tween in Update and removes itself at the end.
// Ease names: linear, easeOutCubic, easeOutQuad, easeOutCirc, easeInQuad, easeInCubic, easeInQuint (any case);
// a missing or unknown name (e.g. "easeInQubic") uses easeOutExpo.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum Kind
    {
        MoveTo,
        MoveAdd,
        ScaleTo,
        ValueTo
    }

    private Kind kind;
    private float duration;
    private float elapsed;
    private string ease;
    private string onUpdate;
    private string onComplete;
    private GameObject completeTarget;
    private bool finished;

    private Vector3 start;
    private Vector3 end;
    private bool setX, setY, setZ;
    private Vector3 amount;
    private float moved;
    private float fromValue;
    private float toValue;

    public static Hashtable Hash(params object[] pairs)
    {
        if (pairs.Length % 2 != 0)
        {
            throw new ArgumentException("iTween.Hash needs key/value pairs");
        }
        Hashtable table = new Hashtable();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            table[pairs[i]] = pairs[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Hashtable a = Lower(args);
        iTween tween = Launch(target, Kind.MoveTo, a);
        tween.SetEnds(target.transform.position, a, "position");
    }

    public static void MoveAdd(GameObject target, Hashtable args)
    {
        Hashtable a = Lower(args);
        iTween tween = Launch(target, Kind.MoveAdd, a);
        tween.amount = a.Contains("amount")
            ? (Vector3)a["amount"]
            : new Vector3(Number(a, "x", 0f), Number(a, "y", 0f), Number(a, "z", 0f));
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Hashtable a = Lower(args);
        iTween tween = Launch(target, Kind.ScaleTo, a);
        tween.SetEnds(target.transform.localScale, a, "scale");
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Hashtable a = Lower(args);
        iTween tween = Launch(target, Kind.ValueTo, a);
        tween.fromValue = Number(a, "from", 0f);
        tween.toValue = Number(a, "to", 0f);
    }

    private static Hashtable Lower(Hashtable args)
    {
        Hashtable lower = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            lower[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        return lower;
    }

    private static float Number(Hashtable a, string key, float fallback)
    {
        return a.Contains(key) ? Convert.ToSingle(a[key]) : fallback;
    }

    private static iTween Launch(GameObject target, Kind kind, Hashtable a)
    {
        // Tweens already running on the target are kept, so two MoveTo calls on one object both
        // write its position every frame; iTween removes an older tween of the same type when a
        // new one starts.
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        // The keys delay, onupdatetarget, oncompleteparams, looptype, islocal and ignoretimescale
        // are never read. So a tween here starts at once, plays once in world space on scaled
        // time, and sends its callbacks to its own object without parameters. iTween honours each
        // of these keys.
        tween.duration = Number(a, "time", 1f);
        object easeName = a.Contains("easetype") ? a["easetype"] : a["easingtype"];
        tween.ease = easeName != null ? easeName.ToString().ToLowerInvariant() : null;
        tween.onUpdate = a["onupdate"] as string;
        tween.onComplete = a["oncomplete"] as string;
        tween.completeTarget = a["oncompletetarget"] as GameObject;
        return tween;
    }

    private void SetEnds(Vector3 current, Hashtable a, string vectorKey)
    {
        start = current;
        if (a.Contains(vectorKey))
        {
            end = (Vector3)a[vectorKey];
            setX = setY = setZ = true;
            return;
        }
        setX = a.Contains("x");
        setY = a.Contains("y");
        setZ = a.Contains("z");
        end = new Vector3(Number(a, "x", current.x), Number(a, "y", current.y), Number(a, "z", current.z));
    }

    private void Update()
    {
        if (finished)
        {
            return;
        }
        elapsed += Time.deltaTime;
        bool done = duration <= 0f || elapsed >= duration;
        float e = done ? 1f : Ease(ease, elapsed / duration);
        object value = Apply(e);
        if (onUpdate != null)
        {
            Send(gameObject, onUpdate, value);
        }
        if (!done)
        {
            return;
        }
        finished = true;
        if (onComplete != null)
        {
            Send(completeTarget != null ? completeTarget : gameObject, onComplete, null);
        }
        Destroy(this);
    }

    private object Apply(float e)
    {
        switch (kind)
        {
            case Kind.MoveTo:
                transform.position = Blend(transform.position, e);
                return null;
            case Kind.ScaleTo:
                transform.localScale = Blend(transform.localScale, e);
                return null;
            case Kind.MoveAdd:
                transform.Translate(amount * (e - moved));
                moved = e;
                return null;
            default:
                return fromValue + (toValue - fromValue) * e;
        }
    }

    private Vector3 Blend(Vector3 current, float e)
    {
        return new Vector3(
            setX ? start.x + (end.x - start.x) * e : current.x,
            setY ? start.y + (end.y - start.y) * e : current.y,
            setZ ? start.z + (end.z - start.z) * e : current.z);
    }

    private static void Send(GameObject target, string method, object value)
    {
        if (value == null)
        {
            target.SendMessage(method);
        }
        else
        {
            target.SendMessage(method, value);
        }
    }

    private static float Ease(string name, float t)
    {
        float u = 1f - t;
        switch (name)
        {
            case "linear":
                return t;
            case "easeoutcubic":
                return 1f - u * u * u;
            case "easeoutquad":
                return 1f - u * u;
            case "easeoutcirc":
                return MathF.Sqrt(1f - u * u);
            case "easeinquad":
                return t * t;
            case "easeincubic":
                return t * t * t;
            case "easeinquint":
                return t * t * t * t * t;
            default:
                return 1f - MathF.Pow(2f, -10f * t);
        }
    }
}
