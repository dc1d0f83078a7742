using System;
using System.Collections.Generic;
using System.Linq;
using CardGameFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// The few scene objects the rule tests' code paths touch: a camera, sound, particles, a pyramid
/// layout and a PyramidLogic, plus cards made on demand. Dispose destroys every object made since
/// and puts back the statics this class set.
/// </summary>
sealed class Table : IDisposable
{
    public readonly PyramidLogic Logic;
    public readonly ClassicPyramidLayout Layout;
    public readonly GameObject EmptyDeck;
    public readonly MeshRenderer CardBack;

    readonly HashSet<GameObject> before = new HashSet<GameObject>(Engine.SceneObjects);
    readonly SoundController previousSound = SoundController.Instance;
    readonly UIManager previousUI = UIManager.Instance;
    readonly List<string> prefabs = new List<string>();

    public Table()
    {
        Camera camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        camera.gameObject.tag = "MainCamera";
        camera.farClipPlane = 3.3f;

        // Never activated: SoundController.Awake would subscribe to static events for good. Its
        // delayed sounds then log that a coroutine could not start, which changes no rule.
        GameObject soundObject = new GameObject("Sound");
        soundObject.SetActive(false);
        SoundController sound = soundObject.AddComponent<SoundController>();
        sound.audioSource = soundObject.AddComponent<AudioSource>();
        sound.drawCardSound = new[] { new AudioClip("draw") };
        SoundController.Instance = sound;

        CardGameParticles particles = new GameObject("Particles", typeof(CardGameParticles)).GetComponent<CardGameParticles>();
        ParticleSystem burst = new GameObject("Burst", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        burst.duration = 0.1f;
        particles.particleForCard1 = particles.particleForCard2 = new[] { burst, burst, burst, burst };
        particles.particleOnPile = burst;
        particles.TrailParticle = new GameObject("Trail", typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
        particles.ToPileTrailParticleMat = new[] { new Material("trail"), new Material("trail"), new Material("trail"), new Material("trail") };

        Layout = Dormant<ClassicPyramidLayout>("Layout");
        Layout.DeckHolder = Holder("DeckHolder", new Vector3(0.6f, 1.2f, 3.2f));
        Layout.DrawnCardHolder = Holder("DrawnCardHolder", new Vector3(0.3f, 1.2f, 3.2f));
        Layout.TopPile = Holder("TopPile", new Vector3(-0.6f, 1.2f, 3.2f));
        Layout.CardSlots = Enumerable.Range(0, 6).Select(i => new Vector3(-0.6f + 0.25f * i, 0, 3.2f)).ToList();

        Logic = Dormant<PyramidLogic>("Logic");
        Logic.cardGameLayout = Layout;
        EmptyDeck = new GameObject("EmptyDeck");
        EmptyDeck.SetActive(false);
        Logic.emptyDeck = EmptyDeck;
        CardBack = new GameObject("CardBack", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        Logic.cardBack = CardBack.gameObject;
    }

    /// <summary>Awake runs but OnEnable does not, so the game's OnEnable (dealing, saved game,
    /// server counters, static events) stays out. Coroutines still run, as in the engine.</summary>
    static T Dormant<T>(string name) where T : Behaviour
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        component.enabled = false;
        go.SetActive(true);
        return component;
    }

    Transform Holder(string name, Vector3 position)
    {
        Transform holder = new GameObject(name).transform;
        holder.SetParent(Layout.transform);
        holder.position = position;
        return holder;
    }

    /// <summary>A card in the given list: on the table at a slot, or in the stock (slot -1).</summary>
    public PyramidCardBehaviour AddCard(CardType suit, int value, List<CardBehaviour> list, int slot = -1)
    {
        GameObject go = new GameObject("Card_" + suit + "_" + value);
        foreach (string part in new[] { "Back", "Face", "Glow" })
            new GameObject(part, typeof(MeshRenderer)).transform.SetParent(go.transform);
        go.AddComponent<Animator>();
        go.AddComponent<BoxCollider>();
        PyramidCardBehaviour card = go.AddComponent<PyramidCardBehaviour>();
        card.GlowObject = go.transform.GetChild(2).gameObject;
        card.GlowObject.SetActive(false);
        card.AssignCard(new Card(suit, value), Logic, list);
        list.Add(card);
        card.CardSlot = slot;
        if (slot >= 0) go.transform.position = Layout.CardSlots[slot];
        else go.transform.SetParent(Layout.DeckHolder, false);
        return card;
    }

    /// <summary>A UIManager with blank prefabs for the panels of the given states.</summary>
    public UIManager AddUIManager(params UIState[] states)
    {
        Engine.BuildingPrefabs = true;
        try
        {
            foreach (string name in states.SelectMany(s => PyramidUIPrefabs.m_uiPrefabs[s]).Distinct())
            {
                Engine.RegisterResource(name, new GameObject(name));
                prefabs.Add(name);
            }
        }
        finally
        {
            Engine.BuildingPrefabs = false;
        }
        return new GameObject("Canvas", typeof(UIManager)).GetComponent<UIManager>();
    }

    /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
    public static void RunUntil(Func<bool> done, int maxFrames = 300)
    {
        for (int i = 0; i < maxFrames && !done(); i++) Engine.Step();
        Assert.True(done(), "still busy after " + maxFrames + " frames");
    }

    public void Dispose()
    {
        foreach (GameObject go in Engine.SceneObjects.Where(g => g.transform.parent == null && !before.Contains(g)).ToList())
        {
            go.SetActive(false);
            UnityEngine.Object.Destroy(go);
        }
        Engine.Step();
        foreach (string name in prefabs) Engine.RegisterResource(name, null);
        SoundController.Instance = previousSound;
        UIManager.Instance = previousUI;
    }
}
