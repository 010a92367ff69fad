/*
 * Runs one hex-grid territory player, the user or an AI, each frame: it steers toward the
 * joystick, keeps the camera on itself and tracks which hex cell it is in. Update does nothing
 * until prepareBase has claimed a starting base and set isActive. Leaving the base marks cells as
 * trail in on_air_grids while onairVectors samples positions; getting back home fills the enclosed
 * area into base_grids. Hitting the map edge, crossing its own trail or losing every base cell
 * calls killMyself, which gives back the touched cells and runs the mission end-of-game flow.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ScreenBorder
{
	public float minX;
	public float maxX;
	public float minY;
	public float maxY;
}

public class Point
{
	public int i;
	public int j;

	public Point (int a, int b)
	{
		i = a;
		j = b;
	}
}

public class Player : MonoBehaviour
{

	protected float speed = 4f;
	protected float _turboSpeed;
	protected float turboTime;
	protected float _turboTime;
	public int PLAYER_ID = 99;
	public Color playerColor = Color.red;
	protected Color pathColor = new Color (0.3529412f, 0.3529412f, 0.3529412f, 1.0f); //#5a5a5a
	protected Color nullGpColor = new Color (0.1882353f, 0.1882353f, 0.1882353f, 1.0f);//#303030
	public Transform _transform;
	public SpriteRenderer _sprite;
	protected Transform cameraTransform;
	protected TrailRenderer _trail;
	protected Vector3 _direction = Vector3.right;
	protected Vector3 targetDirection = Vector3.right;

	protected float ForwardAngle;
	protected float TargetForward;
	protected float TurnRate = 650;

	/// <summary>
	/// Reads return the smoothed heading actually travelled; writes only set the normalized target,
	/// which Update blends in over several frames.
	/// </summary>
	public Vector3 direction {
		get { return _direction; } 
		set { targetDirection = value.normalized; }
	}
	protected const int FRAME_SAVE_COUNT = 10;

	public bool IsMyPlayer = true;
	[HideInInspector]
	public Skin skin;
	private int playerRunCount;

	public string Name;
	public int mission_killedAiCount;
	public int mission_total_lifeTime;
	public DateTime mission_lifetime_start_time;
	public int mission_total_on_air_time;
	public int mission_base_grid_count;
	public bool isAMissionCompletedInThisGame;

	public List<GridProperties> on_air_grids = new List<GridProperties> ();
	public List<GridProperties> base_grids = new List<GridProperties> ();
	protected List<Vector3> onairVectors = new List<Vector3>();
	protected Point center_of_base;
	protected bool ON_AIR;
	protected GridProperties previousGrid;//previus territoy we're in

	void Start ()
	{
		_trail = GetComponent<TrailRenderer> ();
		_transform = GetComponent<Transform> ();
		_sprite = _transform.GetComponent<SpriteRenderer> ();
		cameraTransform = Camera.main.transform;
		turboTime = 0f;
	}

	public void prepareBase (bool goBig)
	{

		// AI players get a random skin and name; only the user's player counts runs in
		// playerRunCount, which endGame reads.
		if (!this.IsMyPlayer) {
			skin = SkinManager.instance.GetRandomSkin ();
			this.Name = nameScript.instance.getRandomName (false);
		} else {
			playerRunCount += 1;
			nameScript.instance.setPlayerName ();
			this.Name = nameScript.instance.getPlayerName ();
			Camera.main.orthographicSize = 5.0f;
		}


		// Turbo lasts 2 seconds plus 0.8 per point of skin.turboDuration, so a duration of 5 gives
		// 6 seconds of 1.5x speed after UseTurbo.
		turboTime = 2f + skin.turboDuration * 0.8f;
		_turboSpeed = 1;//normal speed
		// Each channel moves by up to 0.11 either way, so players with the same skin still differ
		// slightly in color.
		playerColor = skin.color = new Color (skin.color.r + UnityEngine.Random.Range (-0.11f, 0.11f),
			skin.color.g + UnityEngine.Random.Range (-0.11f, 0.11f),
			skin.color.b + UnityEngine.Random.Range (-0.11f, 0.11f)
		);
		_sprite.sprite = skin.sprite;
		_trail.material.color = playerColor;
		if (IsMyPlayer) UIManager.instance.SetTurboTime (skin.turboReLoad);
		on_air_grids.Clear ();

		List<GridProperties> tempGp;
		if (goBig) {
			tempGp = HexMap.Instance.getRandomBiggerEmptyStartingBase (IsMyPlayer);
		} else {
			tempGp = HexMap.Instance.getRandomEmptyStartingBase (IsMyPlayer);
		}
		this.mission_base_grid_count = tempGp.Count;
		foreach (GridProperties g in tempGp) {
			g.playerId = this.PLAYER_ID;
			g.isInBase = true;
			g.sprite.color = playerColor;
		}
		//center of base depends on size of mission
		if (!goBig) {
			center_of_base = tempGp [0].point;
		} else {
			center_of_base = tempGp [3].point;//biggerbase -> fixed value
		}
		this.base_grids.AddRange (tempGp);
		// HexOffset takes coordinates relative to the map centre, so half of MAP_SIZE is
		// subtracted from both indices.
		_transform.position = HexMap.Instance.HexOffset (center_of_base.i - HexMap.Instance.MAP_SIZE / 2, center_of_base.j - HexMap.Instance.MAP_SIZE / 2);

		//for missions
		if (IsMyPlayer) {
			mission_killedAiCount = 0;
			mission_total_lifeTime = 0;
			mission_lifetime_start_time = DateTime.Now;
			mission_total_on_air_time = 0;
			isAMissionCompletedInThisGame = false;
			Debug.Log (" $$$ mission_available : " + MissionManager.Instance.isAMissionAvailableToDo);
		}

		// The trail is cleared and hidden so the jump to the spawn point leaves no streak.
		isActive = true;
		_trail.Clear ();
		_trail.enabled = false;
	}
	protected int FRAME_COUNT;

	private void updateMissionFields() {
		mission_base_grid_count = base_grids.Count;
		mission_total_lifeTime = (int) (DateTime.Now - mission_lifetime_start_time).TotalMilliseconds;
	}

	protected bool isActive;
	/// <summary>
	/// Saves the final base size and lifetime in milliseconds, stops updates, ends any trail so its
	/// time is counted, gives back every touched cell and runs endGame.
	/// </summary>
	public virtual void killMyself ()
	{
		mission_base_grid_count = base_grids.Count;
		mission_total_lifeTime = (int) (DateTime.Now - mission_lifetime_start_time).TotalMilliseconds;
		isActive = false;
		DeactivateTrail ();
		readyForFirstTime = false;
		ON_AIR = false;
		// Resetting previousGrid and ON_AIR lets the next spawn start as if inside its base.
		previousGrid = null;
		releaseGrids ();
		endGame ();
	}
	/// <summary>
	/// Base cells that now carry another player's id keep that id but lose their stored history and
	/// are drawn as path; the rest go neutral. Trail cells that covered someone's base, per
	/// previousUserBase, go back to that player as base in their color; all others go neutral.
	/// </summary>
	protected void releaseGrids ()
	{
		onairVectors.Clear ();
		foreach (var g in base_grids) {
			if (g.playerId != -1 && g.playerId != PLAYER_ID) {
				g.previousPlayerId = -1;
				g.previousUserBase = false;
				g.isInBase = false;
				g.sprite.color = pathColor;
			} else {
				g.sprite.color = nullGpColor;
				g.playerId = -1;
				g.previousPlayerId = -1;
				g.previousUserBase = false;
				g.isInBase = false;
				g.sprite.color = nullGpColor;
			}

		}
		foreach (var g in on_air_grids) {
			if (g.previousUserBase) {
				if (g.previousPlayerId == -1) {
					g.sprite.color = nullGpColor;
				} else {
					g.sprite.color = GameManager.Instance.getPlayerColor (g.previousPlayerId);
				}
				g.isInBase = true;
				g.playerId = g.previousPlayerId;
			} else {
				//gride returns to its initial state
				g.playerId = -1;
				g.previousPlayerId = -1;
				g.previousUserBase = false;
				g.isInBase = false;
				g.sprite.color = nullGpColor;
			}
			g.previousUserBase = false;
			g.playerId = g.previousPlayerId;
			g.previousPlayerId = -1;
		}

		GameManager.Instance.resetGridPreviousInfo (PLAYER_ID);
		this.base_grids.Clear ();
		this.on_air_grids.Clear ();
	}

	/// <summary>
	/// With a mission available, the first death of a run without a completed mission opens the
	/// new-mission popup. A completed mission resets the run count and timer, shows the completion
	/// popup, then offers the next mission or hides the button after the last one. The end panel
	/// opens in every case.
	/// </summary>
	public void endGame() {
		if (MissionManager.Instance.isAMissionAvailableToDo && !isAMissionCompletedInThisGame) {
			isAMissionCompletedInThisGame = MissionManager.Instance.isMissionCompleted (this);
		}
		// ilk dusen panel
		if (MissionManager.Instance.isAMissionAvailableToDo && playerRunCount == 1 
			&& !isAMissionCompletedInThisGame) {
			UIManager.instance.missionNewPopUp.SetActive (true);
		}
		// tamamlanan panel
		else if (isAMissionCompletedInThisGame) {
			playerRunCount = 0;
			MissionManager.Instance.remainingTimeForNextMission = 86400f;
			int lastMissionIndex = MissionManager.Instance.getLastMissionIndex ();
			UIManager.instance.OpenCompleteMissionPopUp (MissionManager.Instance.missionList [lastMissionIndex].missionString, lastMissionIndex);
			if (lastMissionIndex + 1 < MissionManager.Instance.missionList.Count) {
				UIManager.instance.SetNewMissionPopUp (MissionManager.Instance.missionList [lastMissionIndex+1].missionString, lastMissionIndex + 1);
			} else {
				UIManager.instance.missionBtn.SetActive (false);
			}
		}
		UIManager.instance.SetEndPanel ();
	}

	/// <summary>
	/// Stores the heading as degrees from the +x axis; a straight-up input gives Atan2(1, 0) = 90.
	/// </summary>
	public void SetPlayerDirection (Vector3 dir)
	{
		direction = dir.normalized;
		TargetForward = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Turns toward TargetForward the short way, at most TurnRate degrees per second, about 10.8
	/// per frame at 60 fps, and keeps the angle in 0 to 360.
	/// </summary>
	protected void SetRotation ()
	{
		if (ForwardAngle != mod (TargetForward, 360)) {
			float angle = Mathf.DeltaAngle (ForwardAngle, TargetForward);
			float dif = Mathf.Min (Mathf.Abs (angle), TurnRate * Time.deltaTime) * Mathf.Sign (angle);
			ForwardAngle += dif;
			ForwardAngle = mod (ForwardAngle, 360);
		}
		_transform.eulerAngles = new Vector3 (0, 0, ForwardAngle);
	}
	protected bool readyForFirstTime;
	// Update is called once per frame
	void Update ()
	{
		FRAME_COUNT++;
		if (!isActive) {
			return;
		}

		_turboTime -= Time.deltaTime;
		if (_turboTime > 0) {
			_turboSpeed = 1.5f;
		} else {
			_turboSpeed = 1f;
		}

		SetPlayerDirection (MoveJoystick.direction);

		// Adds the target heading scaled by six times deltaTime and renormalizes, so turns bend
		// rather than snap.
		_direction = (_direction + targetDirection * Time.deltaTime * 6).normalized;
		_transform.position = _transform.position + (_direction * (Time.deltaTime) * speed * _turboSpeed);

		cameraTransform.position = this._transform.position + new Vector3 (0f, 0f, -10f);
		SetRotation ();

		Vector3 newPosition = GetPosition ();


		if (FRAME_COUNT % FRAME_SAVE_COUNT == 0) {
			onairVectors.Add (newPosition);
		}
		//controls if player moved to another grid
		GridProperties gp = HexMap.Instance.getGridPropertiesByPosition (newPosition);
		// Cells on the outer ring of the map, index 0 or MAP_SIZE - 1, kill the player.
		if (gp.point.i == 0 || gp.point.i == HexMap.Instance.MAP_SIZE - 1 || gp.point.j == 0 || gp.point.j == HexMap.Instance.MAP_SIZE - 1) {
			this.killMyself ();//kill by border
			return;
		}
		int on_air_length = onairVectors.Count;
		// Tests the newest segment, between the last two samples, against each older one; segments
		// sharing its endpoints are skipped so the one next to it never counts. Four samples give
		// three segments, the least with one pair that is not adjacent.
		if (this.ON_AIR && on_air_length >= 4) {//check if player cross its path
			Vector3 newLineEnd = onairVectors [on_air_length - 2];
			Vector3 newLineStart = onairVectors [on_air_length - 1];
			for (int i = 0; i < on_air_length - 2 ; i++) {
				Vector3 lineStart = onairVectors [i];
				Vector3 lineEnd = onairVectors [i + 1];
				if (lineEnd != newLineEnd && lineStart != newLineStart 
					&& lineSegmentIntersection (lineStart, lineEnd, newLineEnd, newLineStart)) {
					this.killMyself ();
					return;
				}
			}
		}
		if (gp != null) {//if obstracle layer doesnt return null
			// On entering a new cell, being within 0.1 units of the centre of one of its own trail
			// cells counts as hitting its own trail.
			if (this.previousGrid != null && this.previousGrid != gp) {//fix crash while being ON_AIR
				foreach (var grid in on_air_grids) {
					Vector3 centerOfGrid = HexMap.Instance.HexOffset (grid.point.i - HexMap.Instance.MAP_SIZE / 2, grid.point.j - HexMap.Instance.MAP_SIZE / 2);
					float distance = ((Vector2)(centerOfGrid - _transform.position)).magnitude;
					if (distance < 0.1f) {
						this.killMyself ();
						return;
					}
				}
			}
			if (!this.ON_AIR && gp.isInBase && gp.playerId == this.PLAYER_ID) {//while moving base to somewhere inside base
				//player inside its base do nothing
			} else if (!this.ON_AIR && !gp.isInBase && gp.playerId != -1 && gp.playerId != PLAYER_ID) {//player is stepping on another player's path, kill it
				GameManager.Instance.killPlayer (PLAYER_ID, gp.playerId);
				this.mission_killedAiCount++;
			} else if (!this.ON_AIR && previousGrid != null && this.previousGrid.isInBase && (gp.playerId == -1 ||
				   (!gp.isInBase && gp.playerId == PLAYER_ID) || (gp.playerId != PLAYER_ID)
				   )) {//base to where it user is not ..both outside base or neutral
				// The previous owner and whether the cell was that owner's base are kept so
				// releaseGrids can give it back if this player dies before closing the loop.
				gp.sprite.color = pathColor;
				if (gp.playerId != -1 && gp.playerId != PLAYER_ID && gp.isInBase) {
					gp.previousUserBase = true;
				} else {
					gp.previousUserBase = false;
				}
				gp.previousPlayerId = gp.playerId;
				gp.playerId = PLAYER_ID;
				gp.isInBase = false;
				this.on_air_grids.Add (gp);
				this.ON_AIR = true;
				ActivateTrail ();
			} else if (this.ON_AIR && previousGrid != null && gp.isInBase && gp.playerId == PLAYER_ID) {
				//BASE
				this.ON_AIR = false;
				gp.playerId = PLAYER_ID;
				runFillingAlgorithm ();
				previousGrid = gp;
				on_air_grids.Clear ();
				onairVectors.Clear ();

				int baseScore = getBaseScore ();
				if (baseScore < 50) {
					Camera.main.orthographicSize = 5f;
				} else if (baseScore > 200) {
					Camera.main.orthographicSize = 7f;
				} else {
					// Zoom rises linearly from 5 at score 50 to 7 at score 200; a score of 125
					// gives 5 + 75 × 2/150 = 6.
					Camera.main.orthographicSize = 5f + ((baseScore - 50f) * (2f / 150f));
				}
				if (baseScore > Items.bestScore) {
					Items.bestScore = baseScore;
					UIManager.instance.bestScore.text = "Best Score\n" + Items.bestScore;
				}
				DeactivateTrail ();
			} else {
				if (gp.playerId != -1 && gp.playerId != PLAYER_ID && !gp.isInBase) {
					GameManager.Instance.killPlayer (PLAYER_ID, gp.playerId);
					this.mission_killedAiCount++;
				} 
				// A trail cell is claimed once, so crossing it again keeps its first stored
				// previous owner.
				if (!on_air_grids.Contains (gp)) {
					gp.sprite.color = pathColor;
					if (gp.playerId != -1 && gp.playerId != PLAYER_ID && gp.isInBase) {
						gp.previousUserBase = true;
					} else {
						gp.previousUserBase = false;
					}
					gp.previousPlayerId = gp.playerId;
					gp.playerId = PLAYER_ID;
					gp.isInBase = false;
					on_air_grids.Add (gp);
					this.ON_AIR = true;
				}
			}
			previousGrid = gp;
		}

	}

	/// <summary>
	/// Sends base and trail cells together to PathManager.getPointToFill, then turns each returned
	/// point and each trail cell into this player's base, clears their history, adds each to
	/// base_grids once and passes it with this id to GameManager.removeGridFromBase.
	/// </summary>
	protected void runFillingAlgorithm ()
	{
		//mybase-> base_grids
		//I have to find mapped base and onair grids
		List<GridProperties> base_and_onair_grids = new List<GridProperties> ();
		base_and_onair_grids.AddRange (base_grids);
		base_and_onair_grids.AddRange (on_air_grids);
		List<Point> to_fill = PathManager.getPointToFill (base_and_onair_grids);
		foreach (var f in to_fill) {
			var temp_gp = HexMap.Instance.map [f.i, f.j];
			temp_gp.playerId = PLAYER_ID;
			temp_gp.sprite.color = playerColor;
			temp_gp.isInBase = true;
			temp_gp.previousPlayerId = -1;
			temp_gp.previousUserBase = false;
			if (!this.base_grids.Contains (temp_gp)) {
				base_grids.Add (temp_gp);
			}
			GameManager.Instance.removeGridFromBase (this.PLAYER_ID, temp_gp);
		}
		//bahsedilen base and pathleri ekliyor
		foreach (var oag in on_air_grids) {
			oag.playerId = this.PLAYER_ID;
			oag.sprite.color = playerColor;
			oag.isInBase = true;
			oag.previousPlayerId = -1;
			oag.previousUserBase = false;
			if (!this.base_grids.Contains (oag)) {
				base_grids.Add (oag);
			}
			GameManager.Instance.removeGridFromBase (this.PLAYER_ID, oag);
		}	
	}

	public Vector3 GetPosition ()
	{
		return _transform.position;
	}

	/// <summary>
	/// Id 99 scores one point per base cell; other ids scale the count by 3.9 - 0.1 × (9 - id), so
	/// 10 cells score 39 for id 9 and 30 for id 0.
	/// </summary>
	public int getBaseScore ()
	{
		if (PLAYER_ID == 99) {
			return base_grids.Count;
		}
		double comparator = 3.9 - 0.1 * (9 - PLAYER_ID);
		return (int)(this.base_grids.Count * comparator);
	}



	/// <summary>
	/// Matches by grid coordinates, not by reference. Returning right after Remove keeps the
	/// foreach from going on over the changed list; losing the last base cell kills the player.
	/// </summary>
	public bool removeGridFromBase (GridProperties gpToRemove)
	{
		
		foreach (var base_gp in base_grids) {
			if (base_gp.point.i == gpToRemove.point.i && base_gp.point.j == gpToRemove.point.j) {
				base_grids.Remove (base_gp);
				if (base_grids.Count == 0) {
					killMyself ();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clears stored previous ownership wherever it names deathPlayer, so releaseGrids will not
	/// give cells back to that id.
	/// </summary>
	public void resetGridInfo (int deathPlayer)
	{
		foreach (GridProperties basegp in this.base_grids) {
			if (basegp.previousPlayerId == deathPlayer) {
				basegp.previousPlayerId = -1;
				basegp.previousUserBase = false;
			}
				
		}
		foreach (GridProperties ongp in this.on_air_grids) {
			if (ongp.previousPlayerId == deathPlayer) {
				ongp.previousPlayerId = -1;
				ongp.previousUserBase = false;
			}
		}	
	}
	//----- Trail Time------
	DateTime trail_active_start_time;
	protected void ActivateTrail() {
		trail_active_start_time = DateTime.Now;
		_trail.enabled = true;
	}

	protected void DeactivateTrail () {
		// Adds the milliseconds since the last ActivateTrail, if the trail is still out.
		if (_trail.enabled) mission_total_on_air_time += (int) (DateTime.Now - trail_active_start_time).TotalMilliseconds;
		_trail.Clear ();
		_trail.enabled = false;
	}

	/// <summary>
	/// The segments cross when both fractions, numerator over denominator, lie in 0 to 1; each is
	/// checked against its denominator's sign instead of dividing. A zero denominator means
	/// parallel lines and gives false.
	/// </summary>
	protected bool lineSegmentIntersection (Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		Vector2 a = p2 - p1;
		Vector2 b = p3 - p4;
		Vector2 c = p1 - p3;

		float alphaNumerator = b.y * c.x - b.x * c.y;
		float alphaDenominator = a.y * b.x - a.x * b.y;
		float betaNumerator = a.x * c.y - a.y * c.x;
		float betaDenominator = a.y * b.x - a.x * b.y;

		bool doIntersect = true;

		if (alphaDenominator == 0 || betaDenominator == 0) {
			doIntersect = false;
		} else {
			if (alphaDenominator > 0) {
				if (alphaNumerator < 0 || alphaNumerator > alphaDenominator) {
					doIntersect = false;
				}
			} else if (alphaNumerator > 0 || alphaNumerator < alphaDenominator) {
				doIntersect = false;
			}

			if (doIntersect && betaDenominator > 0) {
				if (betaNumerator < 0 || betaNumerator > betaDenominator) {
					doIntersect = false;
				}
			} else if (betaNumerator > 0 || betaNumerator < betaDenominator) {
				doIntersect = false;
			}
		}

		return doIntersect;
	}

	/// <summary>
	/// Floor-based modulo, non-negative for positive b unlike %: mod(-90, 360) is 270.
	/// </summary>
	protected float mod (float a, float b)
	{
		return a - b * Mathf.Floor (a / b);
	}

	/// <summary>
	/// Calling this during turbo restarts the countdown rather than adding to it.
	/// </summary>
	public void UseTurbo ()
	{
		_turboTime = turboTime;
	}

	/// <summary>
	/// orthographicSize is half the view height, and times aspect half the width, so size 5 at
	/// aspect 2 spans x ± 10 and y ± 5 around the player.
	/// </summary>
	public ScreenBorder GetScreenBorders ()
	{
		ScreenBorder border = new ScreenBorder ();
		float height = Camera.main.orthographicSize;
		float aspectRatio = Camera.main.aspect;
		border.minY = this._transform.position.y - height;
		border.maxY = this._transform.position.y + height;
		border.minX = this._transform.position.x - height * aspectRatio;
		border.maxX = this._transform.position.x + height * aspectRatio;
		return border;
	}
}
