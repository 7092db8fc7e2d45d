using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world: tests that drive it must not run at the same time.

[Collection("Engine")]
public class EngineTests
{
	public class Holder : MonoBehaviour
	{
		public Transform target;
		public GameObject outside;
		public List<Transform> items;
	}

	public class Needs : MonoBehaviour
	{
		public Holder holder;
		public Camera view;
	}

	static void Load(string scene, System.Action build)
	{
		EngineHost.RegisterScene(scene, build);
		if (EngineHost.ActiveScene == "") EngineHost.Start(scene);
		else
		{
			SceneManager.LoadScene(scene);
			EngineHost.Frame();
		}
	}

	[Fact]
	public void InstantiateRemapsReferencesInsideTheTreeAndKeepsOthers()
	{
		GameObject outside = null;
		Holder original = null;
		Load("EngineInstantiate", () =>
		{
			outside = new GameObject("outside");
			original = new GameObject("prefab").AddComponent<Holder>();
			GameObject child = new GameObject("child");
			child.transform.SetParent(original.transform, false);
			original.target = child.transform;
			original.outside = outside;
			original.items = new List<Transform> { child.transform };
		});
		Holder copy = Object.Instantiate(original);
		Assert.Equal("child", copy.target.name);
		Assert.Same(copy.transform, copy.target.parent);
		Assert.Same(copy.target, copy.items[0]);
		Assert.NotSame(original.items, copy.items);
		Assert.Same(outside, copy.outside);
	}

	[Fact]
	public void DestroyedObjectEqualsNullAfterTheEndOfTheFrame()
	{
		Load("EngineDestroy", () => { });
		GameObject go = new GameObject("doomed");
		Holder holder = go.AddComponent<Holder>();
		Object.Destroy(go);
		Assert.True(go != null);
		EngineHost.Frame();
		Assert.True(go == null);
		Assert.True(holder == null);
		Assert.False(holder);
	}

	[Fact]
	public void SceneLoadKeepsDontDestroyOnLoadObjects()
	{
		GameObject kept = null, dropped = null;
		Load("EngineFirst", () =>
		{
			kept = new GameObject("kept");
			Object.DontDestroyOnLoad(kept);
			dropped = new GameObject("dropped");
		});
		Load("EngineSecond", () => new GameObject("fresh"));
		Assert.True(kept != null);
		Assert.True(dropped == null);
		Assert.Contains(EngineHost.RootObjects(), g => g.name == "fresh");
	}

	[Fact]
	public void SceneFillTakesAComponentFromParentsElseMakesAChildHoldingOne()
	{
		Needs needs = null;
		Holder holder = null;
		Load("EngineFill", () =>
		{
			holder = new GameObject("parent").AddComponent<Holder>();
			needs = new GameObject("needs").AddComponent<Needs>();
			needs.transform.SetParent(holder.transform, false);
		});
		Assert.Same(holder, needs.holder);
		Assert.Equal("view", needs.view.name);
		Assert.Same(needs.transform, needs.view.transform.parent);
		Assert.Empty(holder.items);
	}

	[Fact]
	public void PerspectiveScreenToWorldPointInvertsWorldToScreenPoint()
	{
		Camera cam = null;
		Load("EngineCamera", () =>
		{
			cam = new GameObject("cam").AddComponent<Camera>();
			cam.transform.position = new Vector3(1f, 2f, -10f);
			cam.transform.rotation = Quaternion.Euler(10f, 20f, 0f);
		});
		Vector3 world = new Vector3(0.5f, -1f, 3f);
		Vector3 screen = cam.WorldToScreenPoint(world);
		Vector3 back = cam.ScreenToWorldPoint(screen);
		Assert.True((back - world).magnitude < 1e-3f);
		Vector3 centre = cam.WorldToScreenPoint(cam.transform.position + cam.transform.forward * 5f);
		Assert.Equal(Screen.width / 2f, centre.x, 2);
		Assert.Equal(Screen.height / 2f, centre.y, 2);
	}
}
