// Small builders for the host's scenes and prefabs: objects, UI elements, buttons and texts,
// and blank placeholder art (named materials, clips and sprites).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return Obj(name, parent, all);
    }

    public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    public static Button Button(Transform parent, string name, UnityAction onClick = null)
    {
        Button b = Ui(name, parent, typeof(Button)).GetComponent<Button>();
        if (onClick != null) b.onClick.AddPersistentListener(onClick);
        return b;
    }

    public static TextMeshProUGUI Text(Transform parent, string name, string text = "")
    {
        TextMeshProUGUI t = Ui(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Material Material(string name) { return new Material(name); }
    public static AudioClip Clip(string name) { return new AudioClip(name); }
    public static Sprite Sprite(string name) { return new Sprite { name = name }; }

    /// <summary>A component's private serialized field, set as the editor's inspector would.</summary>
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }
}

/// <summary>An animation event: calls a method on the animated object when its state ends.</summary>
public class AnimationEvent : StateMachineBehaviour
{
    public string method;
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Engine.SendMessage(animator.gameObject, method);
    }
}

/// <summary>A prompt animation: prints its message when it starts playing.</summary>
public class PromptAnimation : StateMachineBehaviour
{
    public string text;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Console.WriteLine("prompt: " + text);
    }
}

/// <summary>What an animation clip does to a child of the animated object: shows or hides it
/// when its state starts.</summary>
public class ShowChild : StateMachineBehaviour
{
    public string child;
    public bool show;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.Find(child).gameObject.SetActive(show);
    }
}
