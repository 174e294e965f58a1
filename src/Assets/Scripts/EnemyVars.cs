/*
 * Per-enemy state: hit points, a short white flash on hits, and which room the enemy belongs to.
 * Start finds the room's LevelSettings. Each Update marks the enemy active while any player is in
 * that room, picks the nearest such player and switches the hitbox colliders on or off to match.
 * DealDamage ends the enemy once and lowers the room's enemy count.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyVars : MonoBehaviour
{
	Transform _Transform;

	LevelSettings _LevelSettings;

	public float HP;

	public Renderer[] _Renderer;
	public Color _Renderer_DefaultColor = Color.white;

	public bool IsActive;
	public Transform FocusedPlayer;

	public List<Transform> HitBox_List = new List<Transform>();
	public Transform Hitbox_Main;

	bool IsDead;

	float HitEffectTimer;



	void Start ()
	{
		_Transform = transform;

		// Needs at least one renderer. The first renderer's colour becomes the colour restored
		// after a hit flash.
		_Renderer_DefaultColor = _Renderer[0].material.color;

		// Rooms are keyed by the nearest multiple of 100 along z. For example, z 247 gives 2.47,
		// which rounds to 2, so the key is 200.
		_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z / 100) * 100];
	}

	void Update ()
	{
		IsActive = false;
		FocusedPlayer = null;
		float NearestDistance = float.MaxValue;

		foreach(MyFunctions.PlayerComponents _Player in MainNetwork.PlayersComponents)
		{
			if(_Player._Player.Current_LevelSettings == _LevelSettings)
			{
				IsActive = true;

				// Vector2 drops z, so only x/y distance decides the focused player.
				float Distance = Vector2.Distance(_Player._Transform.position, _Transform.position);
				if(Distance < NearestDistance)
				{
					NearestDistance = Distance;
					FocusedPlayer = _Player._Transform;
				}
			}
		}

		foreach(Transform _HitBox in HitBox_List)
		{
			_HitBox.GetComponent<Collider>().enabled = IsActive;
		}

		if(HitEffectTimer > 0)
		{
			HitEffectTimer = HitEffectTimer - Time.deltaTime;

			if(HitEffectTimer <= 0)
			{
				SetRendererColor(_Renderer_DefaultColor);
			}
		}
	}

	public void DealDamage(float Dmg)
	{
		HP = HP - Dmg;

		// IsDead makes sure a kill is counted once, even when more damage arrives before the
		// destroy takes effect.
		if(HP <= 0 && !IsDead)
		{
			IsDead = true;

			ChallengesManager.SetKill1000Challenge();

			_LevelSettings.EnemyCount = _LevelSettings.EnemyCount - 1;

			PhotonNetwork.Destroy(gameObject);
		}
	}

	public void DoHitEffect()
	{
		SetRendererColor(Color.white);

		HitEffectTimer = 0.1f;
	}

	void SetRendererColor(Color _Color)
	{
		foreach(Renderer _Rend in _Renderer)
		{
			_Rend.material.color = _Color;
		}
	}
}
