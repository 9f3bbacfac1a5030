using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>The AI scene, which the farm's SceneLoader adds to the farm: the chicken manager, the event director
	/// with its fox, pests, pumpkin and dance-spot finders, and the templates of the farm's chickens.</summary>
	public static partial class Scenes
	{
		public const string AIScene = "AIScene";

		static partial void RegisterAI()
		{
			EngineLoop.RegisterScene(AIScene, 20, SetUpAIScene);
		}

		/// <summary>Scene 20. The fox waits, hidden, in its den outside the farm gate (each raid of FoxAttack sends a
		/// copy of it).</summary>
		public static void SetUpAIScene()
		{
			SceneBuilder scene = new SceneBuilder();
			scene.Prefab("Prefabs");
			scene.Object("WanderTargetParent");
			scene.Add<AIManager>("AIManager");
			scene.Add<GroupManagement>("GroupManagement");
			PestController pests = scene.Add<PestController>("PestController");
			pests.pests = new List<GameObject> { MakePest(scene, "Bat"), MakePest(scene, "Ghost") };
			GlobalEventManager events = scene.Add<GlobalEventManager>("GlobalEventManager");
			events.pumpkinPrefab = scene.Object("Prefabs/Pumpkin");
			events.pumpkinPrefab.layer = 14;
			scene.Add<PumpkinScript>("Prefabs/Pumpkin");
			scene.Add<SphereCollider>("Prefabs/Pumpkin").center = new Vector3(0f, 0.4f, 0f);
			scene.Add<MeshRenderer>("Prefabs/Pumpkin/Model");
			events.sphereTriggerCollider = DanceFinder<SphereCollider>(scene, "Prefabs/SphereDanceFinder");
			events.sphereTriggerCollider.radius = 2.5f;
			events.boxTriggerCollider = DanceFinder<BoxCollider>(scene, "Prefabs/BoxDanceFinder");
			events.boxTriggerCollider.size = new Vector3(4f, 1f, 5f);
			events.foxInScene = MakeFox(scene);
			events.chickenPrefab = MakeChicken<ChickenAI, RaceAIStats>(scene, "Prefabs/RaceChicken");
			scene.Finish();
		}

		/// <summary>The chicken templates the farm instantiates, made in the farm's set-up: Prefabs/Chicken, and
		/// Prefabs/LegendaryPopahkay, the legendary that hovers.</summary>
		static partial void AIPrefabs(SceneBuilder scene)
		{
			scene.Prefab("Prefabs");
			MakeChicken<ChickenAI, AIStats>(scene, "Prefabs/Chicken");
			MakeChicken<LegendaryChickenAI, AIStats>(scene, "Prefabs/LegendaryPopahkay");
			scene.Add<Hover>("Prefabs/LegendaryPopahkay");
		}

		/// <summary>A chicken: body, brain, animator with the clips' states and events the code waits for, emotes,
		/// the group trigger, and its steering behaviours in priority order.</summary>
		static T MakeChicken<T, S>(SceneBuilder scene, string path) where T : ChickenAI where S : AIStats
		{
			GameObject chicken = scene.Object(path);
			chicken.layer = 10;
			chicken.tag = "Chicken";
			scene.Add<Rigidbody>(path);
			SphereCollider body = scene.Add<SphereCollider>(path);
			body.center = new Vector3(0f, 0.25f, 0f);
			body.radius = 0.25f;
			scene.Add<S>(path);
			Animator animator = scene.Add<Animator>(path);
			animator.AddState("Spawn", "Spawn", "Spawn", 2f);
			animator.AddState("Flap", "Flap", "IsFlapping", 1f);
			animator.AddState("Fly", "Fly", "Fly", 1f);
			animator.AddState("Interaction", "Interaction", "Interaction", 2f);
			animator.AddAnimationEvent("Interaction", "StopInteraction", 2f);
			animator.AddState("TapBod", "TapBod", "TapBod", 1f);
			animator.AddAnimationEvent("TapBod", "StopTapBod", 1f);
			animator.AddState("Stumble", "Stumble", "Stumble", 1f);
			animator.AddAnimationEvent("Stumble", "BeginStumble", 0f);
			animator.AddAnimationEvent("Stumble", "StopStumble", 1f);
			scene.Add<ChickenAnimatorController>(path).myAnimator = animator;
			scene.Add<Actions>(path);
			ChickenEmoteHandler emotes = scene.Add<ChickenEmoteHandler>(path);
			emotes.spawnPos = scene.Object(path + "/EmotePoint").transform;
			emotes.spawnPos.localPosition = new Vector3(0f, 0.8f, 0f);
			emotes.talkParticle = scene.Add<ParticleSystem>("Prefabs/TalkParticle");
			scene.Add<MeshRenderer>("Prefabs/TalkParticle");
			List<Material> bubbles = new List<Material>();
			foreach (string emote in Enum.GetNames(typeof(EmoteType)))
			{
				bubbles.Add(new Material { name = emote });
			}
			emotes.talkParticleMats = bubbles.ToArray();
			scene.Add<ChickenEventManager>(path);
			T ai = scene.Add<T>(path);
			scene.Add<AnimationTriggers>(path);
			scene.Add<MeshRenderer>(path + "/Body");
			ai.groupTriggerCollider = GroupTrigger(scene, path, 4f);
			foreach (Type steering in new[] { typeof(AStarMovement), typeof(Arrive), typeof(Sepperation), typeof(Cohesion), typeof(Allignment), typeof(MatchVelocity), typeof(AvoidFox), typeof(StayOnFarm), typeof(Jump) })
			{
				scene.Object(path + "/Steering/" + steering.Name).AddComponent(steering);
			}
			return ai;
		}

		/// <summary>The trigger around an animal that its GroupManager counts neighbours with (layer 13).</summary>
		static SphereCollider GroupTrigger(SceneBuilder scene, string path, float radius)
		{
			scene.Add<GroupManager>(path + "/GroupTrigger").gameObject.layer = 13;
			SphereCollider trigger = scene.Add<SphereCollider>(path + "/GroupTrigger");
			trigger.isTrigger = true;
			trigger.radius = radius;
			return trigger;
		}

		/// <summary>A bat or a ghost (named so, as PestEvent picks them by name), tagged Pest so chickens flee,
		/// on the chickens' layer so taps hit it, with the death clip the pest waits for.</summary>
		static GameObject MakePest(SceneBuilder scene, string name)
		{
			string path = "Prefabs/" + name;
			GameObject pest = scene.Object(path);
			pest.layer = 10;
			pest.tag = "Pest";
			scene.Add<Rigidbody>(path);
			// Small enough to fly clear over the farm's walls (1.1 high) at its height of 1.5.
			scene.Add<SphereCollider>(path).radius = 0.3f;
			scene.Add<AIStats>(path);
			Animator animator = scene.Add<Animator>(path);
			animator.AddState("Death", "Death", "OnDeath", 1f);
			scene.Add<ChickenAnimatorController>(path).myAnimator = animator;
			scene.Add<Pest>(path);
			scene.Add<MeshRenderer>(path + "/Body");
			GroupTrigger(scene, path, 1f);
			scene.Add<AStarMovement>(path + "/Steering/AStarMovement");
			scene.Add<Arrive>(path + "/Steering/Arrive");
			return pest;
		}

		/// <summary>The fox, hidden in its den: tagged Fox, as is its attack hitbox, which the attack clip's events
		/// show and hide. A tap on it goes to the event director, as the fox's pointer handler would. The den is past
		/// the south wall of the largest farm level (at z -25), so at every level the fox comes in through the gate.</summary>
		static GameObject MakeFox(SceneBuilder scene)
		{
			const string path = "FoxDen/Fox";
			scene.Object("FoxDen").transform.position = new Vector3(0f, 0f, -27f);
			GameObject fox = scene.Hidden(path);
			fox.tag = "Fox";
			scene.Add<Rigidbody>(path);
			Animator animator = scene.Add<Animator>(path);
			animator.AddState("Attack", "Attack", "Attack", 0.6f);
			animator.AddAnimationEvent("Attack", "ActivateTrigger", 0.1f);
			animator.AddAnimationEvent("Attack", "DeActivateTrigger", 0.5f);
			scene.Add<ChickenAnimatorController>(path).myAnimator = animator;
			scene.Add<AStarMovement>(path);
			scene.Add<AIStats>(path);
			SphereCollider body = scene.Add<SphereCollider>(path);
			body.center = new Vector3(0f, 0.3f, 0f);
			body.radius = 0.4f;
			FoxScript script = scene.Add<FoxScript>(path);
			script.myCol = body;
			script.trigger = scene.Hidden(path + "/AttackTrigger");
			script.trigger.tag = "Fox";
			SphereCollider bite = scene.Add<SphereCollider>(path + "/AttackTrigger");
			bite.isTrigger = true;
			bite.center = new Vector3(0f, 0.3f, 0.6f);
			scene.Add<MeshRenderer>(path + "/Body");
			scene.Add<FoxAttacking>(path + "/Steering/FoxAttacking");
			scene.Add<Arrive>(path + "/Steering/Arrive");
			scene.Button(path, script.Tapped);
			return fox;
		}

		/// <summary>A tap on a fox, for the director. Bound to the fox itself, so a copy's tap sends the copy.</summary>
		static void Tapped(this FoxScript fox)
		{
			GlobalEventManager.instance.FoxSelected(fox);
		}

		/// <summary>A dance-spot finder: a trigger (tagged DanceCol) that counts the buildings it overlaps.</summary>
		static C DanceFinder<C>(SceneBuilder scene, string path) where C : Collider
		{
			scene.Object(path).tag = "DanceCol";
			scene.Add<Rigidbody>(path).isKinematic = true;
			scene.Add<DanceLocationFinder>(path);
			C trigger = scene.Add<C>(path);
			trigger.isTrigger = true;
			return trigger;
		}
	}
}
