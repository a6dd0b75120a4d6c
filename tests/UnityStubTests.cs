// Unity stand-in semantics the jobs rest on: Instantiate, Destroy, scene loading order,
// simulated time for coroutines and fixed updates, Resources filling assets and prefabs.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StubProbe : MonoBehaviour
{
    public static List<string> Log = new List<string>();
    [SerializeField] private Transform m_Child;
    [SerializeField] private StubAsset m_Asset;
    public int Value;
    public List<int> Items = new List<int>();
    public Transform Child => m_Child;
    public StubAsset Asset => m_Asset;
    void Awake() => Log.Add(name + ":Awake");
    void Start() => Log.Add(name + ":Start");
    void OnDestroy() => Log.Add(name + ":OnDestroy");
}

public class StubAsset : ScriptableObject
{
    public int Number;
    public StubAsset Next;
    public StubProbe Prefab;
    public string Label;
    public Sprite Icon;
}

[Collection("Host")]
public class UnityStubTests
{
    [Fact]
    public void InstantiateClonesRemapsAndAwakes()
    {
        Host.Reset();
        StubProbe.Log.Clear();
        StubProbe p = new GameObject("P").AddComponent<StubProbe>();
        Transform child = new GameObject("C").transform;
        child.SetParent(p.transform);
        typeof(StubProbe).GetField("m_Child", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(p, child);
        p.Value = 7;
        p.Items.Add(1);
        StubProbe c = Object.Instantiate(p, new Vector3(1, 2, 3), Quaternion.identity);
        Assert.Equal("P(Clone)", c.name);
        Assert.Contains("P(Clone):Awake", StubProbe.Log);
        Assert.Equal(7, c.Value);
        Assert.NotSame(p.Items, c.Items);
        Assert.Same(c.transform.GetChild(0), c.Child);
        Assert.Equal(new Vector3(1, 2, 3), c.transform.position);
    }

    [Fact]
    public void DestroyHappensAtEndOfFrame()
    {
        Host.Reset();
        StubProbe.Log.Clear();
        GameObject go = new GameObject("D");
        go.AddComponent<StubProbe>();
        Object.Destroy(go);
        Assert.True(go != null);
        Host.RunFrame();
        Assert.True(go == null);
        Assert.Contains("D:OnDestroy", StubProbe.Log);
    }

    [Fact]
    public void SceneLoadedComesAfterAwakeBeforeStart()
    {
        Host.Reset();
        StubProbe.Log.Clear();
        Host.RegisterScene(0, "one", () => new GameObject("A").AddComponent<StubProbe>());
        Host.RegisterScene(1, "two", () => new GameObject("B").AddComponent<StubProbe>());
        GameObject keep = new GameObject("Keep");
        Object.DontDestroyOnLoad(keep);
        SceneManager.sceneLoaded += (s, m) => StubProbe.Log.Add("loaded:" + s.name);
        SceneManager.LoadScene(0);
        Host.RunFrame();
        AsyncOperation op = SceneManager.LoadSceneAsync("two");
        Host.RunFrame();
        Assert.True(op.isDone);
        Assert.Equal(new[] { "A:Awake", "loaded:one", "A:Start", "A:OnDestroy", "B:Awake", "loaded:two", "B:Start" }, StubProbe.Log);
        Assert.True(keep != null);
        Assert.Null(Host.Find("A"));
    }

    class Waiter : MonoBehaviour
    {
        public float DoneAt = -1;
        public int Fixed;
        public int Updates;
        public IEnumerator Wait()
        {
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForFixedUpdate();
            DoneAt = Time.time;
        }
        void FixedUpdate() => Fixed++;
        void Update() => Updates++;
    }

    [Fact]
    public void SimulatedTimeDrivesCoroutinesAndFixedSteps()
    {
        Host.Reset();
        Waiter w = new GameObject("W").AddComponent<Waiter>();
        w.StartCoroutine(w.Wait());
        Host.RunFrames(29);
        Assert.Equal(-1, w.DoneAt);
        Host.RunFrames(3);
        Assert.InRange(w.DoneAt, 0.5f, 0.55f);
        Host.RunFrames(28);
        Assert.Equal(60, w.Updates);
        Assert.Equal(50, w.Fixed);
        Assert.Equal(1f, Time.time, 3);
    }

    [Fact]
    public void ResourcesFillAssetsAndPrefabsWithPlaceholders()
    {
        Host.Reset();
        string old = Resources.Root;
        Resources.Root = Path.Combine(Path.GetTempPath(), "stubres-" + System.Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(Path.Combine(Resources.Root, "D"));
            File.WriteAllText(Path.Combine(Resources.Root, "D", "First.json"), "{\"Number\":3,\"Next\":\"D/Second\",\"Prefab\":\"D/Probe\",\"Icon\":\"x\"}");
            File.WriteAllText(Path.Combine(Resources.Root, "D", "Second.json"), "{\"Number\":4,\"Next\":\"D/First\"}");
            File.WriteAllText(Path.Combine(Resources.Root, "D", "Probe.json"), "{\"$prefab\":\"StubProbe\",\"$components\":[\"BoxCollider\"],\"Value\":9,\"m_Asset\":\"D/Second\"}");
            StubAsset first = Resources.Load<StubAsset>("D/First");
            Assert.Equal("First", first.name);
            Assert.Equal(4, first.Next.Number);
            Assert.Same(first, first.Next.Next);
            Assert.Equal("", first.Label);
            Assert.NotNull(first.Icon);
            StubProbe prefab = first.Prefab;
            Assert.Equal(9, prefab.Value);
            Assert.Same(first.Next, prefab.Asset);
            Assert.NotNull(prefab.GetComponent<BoxCollider>());
            Assert.Equal("m_Child", prefab.Child.name);
            Assert.DoesNotContain("Probe:Awake", StubProbe.Log);
            StubProbe clone = Object.Instantiate(prefab);
            Assert.Same(clone.transform.GetChild(0), clone.Child);
            Assert.True(Host.Find("Probe(Clone)/m_Child") != null);
        }
        finally
        {
            Resources.Root = old;
        }
    }
}
