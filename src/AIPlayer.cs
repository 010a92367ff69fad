/*
 * Runs a computer-controlled player on the hex grid: each frame Update steers it from previousGp
 * toward nextGp, claims the cells it crosses outside its own base as trail, and decides whether to
 * keep following its route, chase an opponent or head home. Routes live in travelList, with
 * currentTravelIndex pointing at the cell held in nextGp. populateTravelListForCapturing builds a
 * four-target loop out of the base and back, while the chase and return modes replace the list
 * with a single target. aiMode stops a chase or a return from being replanned while it is under
 * way. Reaching one of its own base cells ends the trail, calls runFillingAlgorithm and plans the
 * next loop, and killMyself clears all of this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// LEFT and RIGHT lower and raise the i index and DOWN and UP lower and raise j, as
/// getGridAtGivenProperties applies them; UNKNOWN means no direction was chosen.
/// </summary>
public enum Direction {LEFT, RIGHT, UP, DOWN, UNKNOWN};

// SAFE never goes hunting for other players' trails; MIX does.
public enum AIStrategy {MIX, SAFE};

public class AIPlayer : Player {

	/// <summary>
	/// Index into travelList of the cell currently held in nextGp.
	/// </summary>
	private int currentTravelIndex;
	private AIMode aiMode;
	/// <summary>
	/// Start cell of the current leg; its screen position and nextGp's give the steering vector in
	/// Update.
	/// </summary>
	private GridProperties previousGp;
	private GridProperties nextGp; 
	/// <summary>
	/// Cell under the player this frame, or null when the position maps to no grid cell.
	/// </summary>
	private GridProperties enteredGp;
	/// <summary>
	/// First leg of the capture loop; getEntraceGridForTravel also reads it to pick the re-entry
	/// cell.
	/// </summary>
	private Direction leavingDirection = Direction.UNKNOWN;
	private List<GridProperties> travelList = new List<GridProperties>();
	public AIStrategy aiStrategy = AIStrategy.MIX;

	/// <summary>
	/// NOTDECIDED is set only by initAI. CAPTURING follows a planned loop, KILLING and
	/// KILLING_IN_BASE head for an opponent's cell, and RETURNINGBASE heads for the nearest base
	/// cell.
	/// </summary>
	private enum AIMode{NOTDECIDED=0,CAPTURING=1,KILLING=2,RETURNINGBASE=3,KILLING_IN_BASE=4};


	/// <summary>
	/// Runs as a coroutine so it can wait until the end of the first frame before calling
	/// prepareBase; both turbo values are 1, so the speed multiplier in Update stays neutral.
	/// </summary>
	private IEnumerator Start(){
		_trail = GetComponent<TrailRenderer>();
		_transform = GetComponent<Transform>();
		_sprite = GetComponent<SpriteRenderer>();
		cameraTransform = Camera.main.transform;
		
		//wait for GameManager start or GameController start
		yield return new WaitForEndOfFrame ();
		
		IsMyPlayer = false;
		prepareBase (true);
		turboTime = 1f;
		_turboSpeed = 1f;
	}

	/// <summary>
	/// Resets only the planning state; killMyself clears previousGp, nextGp and enteredGp itself.
	/// </summary>
	private void initAI(){
		aiMode = AIMode.NOTDECIDED;
		leavingDirection = Direction.UNKNOWN;
		travelList.Clear ();
		currentTravelIndex = 0;
	}


	/// <summary>
	/// With previousGp, nextGp and enteredGp all null and readyForFirstTime false, the next active
	/// Update skips both movement branches and replans from the base centre.
	/// </summary>
	public override void killMyself(){
		isActive = false;
		readyForFirstTime = false;
		previousGp = null;
		nextGp = null;
		enteredGp = null;
		initAI();
		releaseGrids();			
		prepareBase (false);
		DeactivateTrail();
	}

	void Update () {
		// Counts even while inactive, so trail sampling stays on the FRAME_SAVE_COUNT cadence.
		FRAME_COUNT++;

		if(!isActive) return;
		
		if (previousGp != null && nextGp != null) {
			// Grid indices are passed to HexOffset relative to the middle index, so with MAP_SIZE
			// 40 the cell (20,20) maps to HexOffset(0,0); z is pushed to -10.
			Vector3 p2 = (Vector3)HexMap.Instance.HexOffset (nextGp.point.i - (HexMap.Instance.MAP_SIZE/2), nextGp.point.j - (HexMap.Instance.MAP_SIZE/2)) + new Vector3 (0, 0, -10f);
			Vector3 p1 = (Vector3)HexMap.Instance.HexOffset (previousGp.point.i - (HexMap.Instance.MAP_SIZE/2), previousGp.point.j - (HexMap.Instance.MAP_SIZE/2)) + new Vector3 (0,0,-10f);

			//the difference of two vector gives the direction
			Vector3 diff = p2 - p1;
			SetPlayerDirection (diff);

			//smooth transition
			_direction = (_direction + targetDirection * Time.deltaTime * 6).normalized;

			_transform.position += _direction*Time.deltaTime * speed * _turboSpeed;
			SetRotation();
			
			// Positions are sampled only every FRAME_SAVE_COUNT frames and feed the self-crossing
			// test below.
			if(FRAME_COUNT%FRAME_SAVE_COUNT==0){
				onairVectors.Add(_transform.position);
			}
				
			enteredGp = HexMap.Instance.getGridPropertiesByPosition(_transform.position);
			
			if(enteredGp!=null){
				// A cell on the outer ring, index 0 or MAP_SIZE-1 on either axis, kills the
				// player.
				if( enteredGp.point.i ==0 || enteredGp.point.j==0 || enteredGp.point.i==HexMap.Instance.MAP_SIZE-1 || enteredGp.point.j==HexMap.Instance.MAP_SIZE-1){
					killMyself();
					return;
				}
			}
			
			// Steps between its own base cells don't put the AI on air.
			if((previousGp!=enteredGp || enteredGp==nextGp) && !(enteredGp!=null && enteredGp.isInBase && enteredGp.playerId==PLAYER_ID)){
				ON_AIR=true;
				ActivateTrail();
			}
		
			// The newest segment, made of the last two samples, is tested against every earlier
			// segment, and segments sharing an endpoint are skipped. With 4 samples, i=0 tests 0–1
			// against 2–3, while i=1 is skipped because point 2 is shared.
			int count = onairVectors.Count;
			if(ON_AIR && count>=4){
				Vector3 enterLast = onairVectors[count-2];
				Vector3 enterCurrent = onairVectors[count-1];
				for(int i=0;i<count-2;i++){
					Vector3 pathLast = onairVectors[i];
					Vector3 pathCurrent = onairVectors[i+1];
					if(pathCurrent !=enterLast && pathLast!=enterCurrent){
						if(lineSegmentIntersection(pathLast,pathCurrent,enterLast,enterCurrent)){
							killMyself();
							return;
						}
					}
				}
			}
			
			// Stepping from a base cell onto any cell that is not this player's own base starts a
			// trail; the three-part test is equivalent to that.
			if(previousGp.isInBase && enteredGp!=null){
				
				if(enteredGp.playerId==-1 || (enteredGp.playerId==PLAYER_ID && !enteredGp.isInBase) || (enteredGp.playerId != PLAYER_ID)){
					ON_AIR=true;
					ActivateTrail();
				}
				
			}
			
			if(ON_AIR && enteredGp!=null){
				
				if( enteredGp.playerId==-1 
				   || (enteredGp.playerId==PLAYER_ID && !enteredGp.isInBase) 
				   || (enteredGp.playerId != PLAYER_ID )
				   ){ 
					
					// on_air_grids keeps each cell from being claimed twice, and previousGp
					// advances only when a new cell is claimed.
					if(!on_air_grids.Contains(enteredGp)){
						previousGp = enteredGp;
						
						// Entering another player's non-base cell calls GameManager.killPlayer
						// with this player's id and that cell owner's id.
						if(enteredGp.playerId!=-1 && enteredGp.playerId!=PLAYER_ID
						    && !enteredGp.isInBase){
							GameManager.Instance.killPlayer(PLAYER_ID,enteredGp.playerId);
						}
						
						// Records the prior owner, and whether the cell was another player's base,
						// before this player overwrites ownership.
						enteredGp.previousPlayerId = enteredGp.playerId;
						
						if(enteredGp.isInBase && enteredGp.playerId!=-1 && enteredGp.playerId != PLAYER_ID){
							enteredGp.previousUserBase = true;	
						}else{
							enteredGp.previousUserBase = false;
						}
						
						enteredGp.sprite.color = pathColor;
						enteredGp.playerId = PLAYER_ID;
						enteredGp.isInBase = false;
						
						on_air_grids.Add(enteredGp);
					}
				}
			}
			
			
			
			
			// Any new non-base cell has just been claimed above. So the first branch here fires
			// only for a cell already in on_air_grids whose owner is now a different player.
			if(ON_AIR && enteredGp!=null){
				
				if(enteredGp.playerId!=-1 && enteredGp.playerId!=PLAYER_ID && !enteredGp.isInBase ){
					GameManager.Instance.killPlayer(PLAYER_ID,enteredGp.playerId);
					if(aiMode == AIMode.RETURNINGBASE) return;
					aiMode = AIMode.RETURNINGBASE;
					// This returns null only when base_grids is empty, in which case the player
					// dies.
					GridProperties nearestBaseGrid = getNearestGridAtBase(enteredGp);
					if(nearestBaseGrid==null){
						killMyself ();
						return;
					}
					
					travelList.Clear();
					currentTravelIndex=0;
					travelList.Add(nearestBaseGrid);
					previousGp = enteredGp;
					nextGp = travelList[0];
					return;
					
				}else{
					
					
					// While not already chasing, any intruder found near the base within 10 cells
					// becomes the single target.
					if(aiMode != AIMode.KILLING && aiMode!=AIMode.KILLING_IN_BASE){
						GridProperties someoneInMyBase = getIfSomeoneInMyBase(enteredGp, 10);
						if(someoneInMyBase!=null){
							aiMode = AIMode.KILLING_IN_BASE;
							travelList.Clear();
							currentTravelIndex=0;
							travelList.Add(someoneInMyBase);
							previousGp = enteredGp;
							nextGp = travelList[0];
							return;
						}
					}
					
					
					// Random.Range on ints excludes the upper bound, so randomValue is 1..10 and
					// passes the minimum_kill test of 1 on every roll.
					int maximum = 11;
					int minimum_kill = 1;
					int max_kill_range = 6;
					
					// A user score above 50 widens the search square from 6 to 8.
					if(GameManager.Instance.getUserScore()>50){
						minimum_kill=1;
						max_kill_range = 8;
					}
					
					
					int randomValue = Random.Range(1,maximum);
					
				
				// Hunting happens only under MIX, with a base score of at least 20, and only when
				// not already chasing or returning.
				if(aiStrategy!=AIStrategy.SAFE && randomValue>=minimum_kill && getBaseScore()>=20 && aiMode!=AIMode.KILLING && aiMode!=AIMode.RETURNINGBASE && aiMode!=AIMode.KILLING_IN_BASE){
						
						int xDistance=10;
						int yDistance=10;
						
						// With no route the distance defaults to 10+10; otherwise it is the index
						// distance to the route's last target. A hunt is tried only when that sum
						// is over 4, so 3+2 hunts and 2+2 does not.
						if(travelList.Count!=0){
							xDistance = Mathf.Abs(enteredGp.point.i - travelList[travelList.Count-1].point.i);
							yDistance = Mathf.Abs(enteredGp.point.j - travelList[travelList.Count-1].point.j);
						}
						
						if(xDistance+yDistance>4){
							GridProperties someoneInRange = getGridToKill(enteredGp,max_kill_range);
							if(someoneInRange!=null){
								aiMode = AIMode.KILLING;
								travelList.Clear();
								currentTravelIndex=0;
								travelList.Add(someoneInRange);
								previousGp = enteredGp;
								nextGp = travelList[0];
								return;
							}
						}
						
						
						
					}
					
					
				}
				
				
			}


	
			
			// Arriving on its own base closes the loop: the trail cells are handed to
			// runFillingAlgorithm, and the trail lists are then cleared.
			if(ON_AIR && enteredGp!=null && enteredGp.playerId == PLAYER_ID && enteredGp.isInBase){
				previousGp = enteredGp;
				ON_AIR=false;
				runFillingAlgorithm();
				on_air_grids.Clear();
				onairVectors.Clear();
				
				// A base cell other than the chase target ends the trail but keeps the chase and
				// its nextGp.
				if(aiMode==AIMode.KILLING_IN_BASE && travelList[travelList.Count-1]!=enteredGp){
					DeactivateTrail();
					return;
				}
				
				
				// If planning fails, readyForFirstTime stays false and the block at the end of
				// Update retries on a later frame.
				leavingDirection = getRandomDirection(enteredGp);
				aiMode = AIMode.CAPTURING;
				travelList.Clear();
				currentTravelIndex=0;
				readyForFirstTime = populateTravelListForCapturing();
				
				if(readyForFirstTime){
					nextGp = travelList[0];
				}
				DeactivateTrail();
				return;	
			}
			
			// Reaching nextGp off base moves to the next target, and after the last target it
			// heads home.
			if(ON_AIR && enteredGp!=null && !enteredGp.isInBase && enteredGp==nextGp){
				if(currentTravelIndex<travelList.Count-1){
					previousGp = nextGp;
					currentTravelIndex++;
					nextGp = travelList[currentTravelIndex];
				}else{
					aiMode = AIMode.RETURNINGBASE;
					
					GridProperties nearestGrid = getNearestGridAtBase(enteredGp);
					
					if(nearestGrid==null){
						killMyself ();
						return;
					}
					
					travelList.Clear();
					currentTravelIndex=0;
					travelList.Add(nearestGrid);
					previousGp = enteredGp;
					nextGp = travelList[0];
					return;
				}
			}
			
		}else{
			// One end of the leg is missing while the player stands on a known cell, so it heads
			// for the nearest base cell.
			if(enteredGp!=null){
				
				aiMode = AIMode.RETURNINGBASE;
				GridProperties nearestGridToBase = getNearestGridAtBase(enteredGp);
				
				if(nearestGridToBase==null){
					killMyself ();
					return;
				}
				
				travelList.Clear();
				currentTravelIndex=0;
				travelList.Add(nearestGridToBase);
				previousGp = enteredGp;
				nextGp = travelList[0];
				return;
			}
		}
		
		
		
		// Reached on a fresh start and whenever the branches above fall through without returning,
		// so failed plans are retried.
		if(!readyForFirstTime){
			
			// After killMyself there is no start cell, so the route starts from the base centre.
			if(previousGp==null){
				previousGp = HexMap.Instance.map[center_of_base.i,center_of_base.j];
			}
			
			leavingDirection = getRandomDirection(previousGp);
			aiMode = AIMode.CAPTURING;
			
			readyForFirstTime = populateTravelListForCapturing();
			currentTravelIndex=0;
			
			if(readyForFirstTime){
				nextGp = travelList[0];
				Vector3 p2 = (Vector3)HexMap.Instance.HexOffset (nextGp.point.i - (HexMap.Instance.MAP_SIZE/2), nextGp.point.j - (HexMap.Instance.MAP_SIZE/2)) + new Vector3 (0, 0, -10f);
				Vector3 p1 = (Vector3)HexMap.Instance.HexOffset (previousGp.point.i - (HexMap.Instance.MAP_SIZE/2), previousGp.point.j - (HexMap.Instance.MAP_SIZE/2)) + new Vector3 (0,0,-10f);
				
				//the difference of two vector gives the direction
				Vector3 diff = p2 - p1;
				SetPlayerDirection (diff);
				
				//smooth transition
				_direction = (_direction + targetDirection * Time.deltaTime * 6).normalized;
			}
			
			return;
		}
		
	}


	/// <summary>
	/// Picks a base cell by the sum of index differences. Because of &lt;=, ties go to the later
	/// cell in base_grids: from (5,5), both (5,7) and (7,5) score 2 and the later one wins.
	/// </summary>
	private GridProperties getNearestGridAtBase(GridProperties refGrid){
		int mindistance = int.MaxValue;
		
		
		GridProperties toMoveGrid = null;
		foreach(GridProperties gp in base_grids){
			
			int left = Mathf.Abs(refGrid.point.i-gp.point.i);
			int down = Mathf.Abs(refGrid.point.j-gp.point.j);
			
			
			if(left+down <= mindistance){
				
				mindistance = left + down;
				toMoveGrid = gp;
				
			}
		}
		
		return toMoveGrid;
	}
	
	/// <summary>
	/// Walks from previousGp's cell to the map edge along one row or column and keeps the last
	/// own-base index seen, which is the farthest one. It returns 0 when there is none, so that
	/// case looks the same as finding index 0.
	/// </summary>
	private int getMostXOfPlayer(Direction direction){
		int retVal = 0;
		if(direction == Direction.LEFT){
			
			for(int i=previousGp.point.i;i>=0;i--){
				GridProperties mp = HexMap.Instance.map[i,previousGp.point.j];
				if(mp.playerId == PLAYER_ID && mp.isInBase){
					retVal = i;
				}
			}
		}else if(direction == Direction.RIGHT){
			
			for(int i=previousGp.point.i;i<HexMap.Instance.MAP_SIZE;i++){
				GridProperties mp = HexMap.Instance.map[i,previousGp.point.j];
				if(mp.playerId == PLAYER_ID && mp.isInBase){
					retVal = i;
				}
			}
		}else if(direction == Direction.UP){
			
			for(int i=previousGp.point.j;i<HexMap.Instance.MAP_SIZE;i++){
				GridProperties mp = HexMap.Instance.map[previousGp.point.i,i];
				if(mp.playerId == PLAYER_ID && mp.isInBase){
					retVal = i;
				}
			}
		}else if(direction == Direction.DOWN){
			
			for(int i=previousGp.point.j;i>=0;i--){
				GridProperties mp = HexMap.Instance.map[previousGp.point.i,i];
				if(mp.playerId == PLAYER_ID && mp.isInBase){
					retVal = i;
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// Chooses first and second lengths of 4 or 5 each, then checks the first leg against the map
	/// edge: going LEFT from mostLeft 6 with length 5 gives 1, which is not above 1, so planning
	/// fails.
	/// </summary>
	private bool populateTravelListForCapturing(){
		
		int firstLength = Random.Range(4,6);
		int secondLength = Random.Range(4,6);
		
		int mostLeft = getMostXOfPlayer(Direction.LEFT);
		int mostRight = getMostXOfPlayer(Direction.RIGHT);
		int mostUp = getMostXOfPlayer(Direction.UP);
		int mostDown = getMostXOfPlayer(Direction.DOWN);
		
		Direction firstDirection = leavingDirection;
		Direction secondDirection = Direction.UNKNOWN;
		Direction thirdDirection =  Direction.UNKNOWN;
		
		
		if(firstDirection == Direction.LEFT){
			
			if(mostLeft - firstLength  > 1){
				mostLeft = mostLeft - firstLength;
			}else{
				return false;
			}
			
			// The first leg is re-measured from previousGp to the extended edge, so it ends past
			// the base edge: starting at i=10 with mostLeft 7 and length 4 gives target 3 and a
			// leg of 7.
			firstLength = Mathf.Abs(mostLeft - previousGp.point.i);
			
			int t = Random.Range(1,3);
			if(t==1){
				secondDirection = Direction.UP;
			}else{
				secondDirection = Direction.DOWN;
			}
			
			
		}else if(firstDirection == Direction.RIGHT){
			
			if(mostRight + firstLength < HexMap.Instance.MAP_SIZE-1){
				mostRight = mostRight + firstLength;
			}else{
				return false;
			}
			
			firstLength = Mathf.Abs(mostRight - previousGp.point.i);
			
			int t = Random.Range(1,3);
			if(t==1){
				secondDirection = Direction.UP;
			}else{
				secondDirection = Direction.DOWN;
			}
			
			
		}else if(firstDirection == Direction.UP){
			
			if(mostUp + firstLength < HexMap.Instance.MAP_SIZE-1){
				mostUp = mostUp + firstLength;
			}else{
				return false;
			}
			
			firstLength = Mathf.Abs(mostUp-previousGp.point.j);
			
			int t = Random.Range(1,3);
			if(t==1){
				secondDirection = Direction.LEFT;
			}else{
				secondDirection = Direction.RIGHT;
			}
			
		}else if(firstDirection == Direction.DOWN){
			
			if(mostDown-firstLength >1){
				mostDown = mostDown-firstLength;
			}else{
				return false;
			}
			
			firstLength = Mathf.Abs(mostDown-previousGp.point.j);
			
			int t = Random.Range(1,3);
			if(t==1){
				secondDirection = Direction.LEFT;
			}else{
				secondDirection = Direction.RIGHT;
			}
		}
		
		
		
		// The third leg reverses the first with the same length, bringing the route back level
		// with previousGp, shifted sideways.
		thirdDirection = getOppositeOfDirection(firstDirection);
		
		
		GridProperties first = null;
		GridProperties second = null;
		GridProperties three = null;
		GridProperties four = null;
		
		first = getGridAtGivenProperties(previousGp,firstDirection,firstLength);
		second = getGridAtGivenProperties(first,secondDirection,secondLength);
		three = getGridAtGivenProperties(second,thirdDirection,firstLength);
		
		// When the loop starts off base, the last target is the neighbour one step opposite
		// leavingDirection.
		four = previousGp;
		if(!previousGp.isInBase){
		   	four = getEntraceGridForTravel(previousGp);
		}
		
		
		travelList.Add(first);
		travelList.Add(second);
		travelList.Add(three);
		travelList.Add(four);
		
		return true;
	}
	
	/// <summary>
	/// Scans a square clamped to 2..MAP_SIZE-2 and returns the first hit in i-then-j order, not the
	/// nearest. A non-base cell with id 99 qualifies anywhere in range; other players' cells
	/// qualify only within range/2 (6 becomes 3).
	/// </summary>
	private GridProperties getGridToKill(GridProperties g1, int range){
		int lowerI = Mathf.Max(g1.point.i - range,2);
		int higherI = Mathf.Min(g1.point.i + range, HexMap.Instance.MAP_SIZE-2);
		int lowerJ = Mathf.Max(g1.point.j - range,2);
		int higherJ = Mathf.Min(g1.point.j + range, HexMap.Instance.MAP_SIZE-2);
		
		for(int i=lowerI;i<=higherI;i++){
			for(int j=lowerJ;j<=higherJ;j++){
				GridProperties tocheck = HexMap.Instance.map[i,j];
				int xdist = Mathf.Abs(g1.point.i-tocheck.point.i);
				int ydist = Mathf.Abs(g1.point.j-tocheck.point.j);
				
				if(xdist <= range && ydist <=range && tocheck.playerId!=-1 && tocheck.playerId!=PLAYER_ID && !tocheck.isInBase){
					
					if(tocheck.playerId == 99){
						return tocheck;
					}
					
					if(xdist <= range/2 && ydist <=range/2){
						return tocheck;
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Scans base_grids in list order. A cell with id 99 qualifies within range; other players'
	/// cells qualify only within range/2, which is 5 for the 10 used in Update.
	/// </summary>
	private GridProperties getIfSomeoneInMyBase(GridProperties g1, int range){
		foreach(GridProperties gp in base_grids){
			
			int xdist = Mathf.Abs(g1.point.i-gp.point.i);
			int ydist = Mathf.Abs(g1.point.j-gp.point.j);
			
			if(xdist <= range && ydist <=range ){
				
				if(gp.playerId == 99){
					return gp;
				}
				
				if(gp.playerId!=-1 && gp.playerId!=PLAYER_ID && xdist <= range/2 && ydist <=range/2){
					return gp;
				}
			}
			
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the cells 1..distance steps from g1, excluding g1. Nothing is clamped, so the caller
	/// must keep the whole span inside the map.
	/// </summary>
	private List<GridProperties> getPointsBetweenGrids(GridProperties g1, Direction firstDirection,int distance){
		List<GridProperties> toReturn = new List<GridProperties>();
		
		
		if(firstDirection == Direction.LEFT){
			for(int i=1;i<=distance;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i-i,g1.point.j]);
			}
		}else if(firstDirection == Direction.RIGHT){
			for(int i=1;i<=distance;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i+i,g1.point.j]);
			}
		}else if(firstDirection == Direction.UP){
			for(int i=1;i<=distance;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i,g1.point.j+i]);
			}
		}else if(firstDirection == Direction.DOWN){
			for(int i=1;i<=distance;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i,g1.point.j-i]);
			}
		}
		
		return toReturn;
	}
	
	//direction: the first starting direction
	//go along firstDirection for the full distance, then turn to secondDirection
	private List<GridProperties> getPointsBetweenGrids(GridProperties g1, GridProperties g2, Direction firstDirection, Direction secondDirection){
		List<GridProperties> toReturn = new List<GridProperties>();
		
		
		int distx = Mathf.Abs(g1.point.i-g2.point.i);
		int disty = Mathf.Abs(g1.point.j-g2.point.j);
		
		if(firstDirection == Direction.LEFT){
			for(int i=1;i<=distx;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i-i,g1.point.j]);
			}
			
			
			if(secondDirection == Direction.UP){
				for(int i=1;i<=disty;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i-distx,g1.point.j+i]);
				}
			}else{
				for(int i=1;i<=disty;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i-distx,g1.point.j-i]);
				}
			}
			
		}else if(firstDirection == Direction.RIGHT){
			for(int i=1;i<=distx;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i+i,g1.point.j]);
			}
			
			
			if(secondDirection == Direction.UP){
				for(int i=1;i<=disty;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i+distx,g1.point.j+i]);
				}
			}else{
				for(int i=1;i<=disty;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i+distx,g1.point.j-i]);
				}
			}
			
		}else if(firstDirection == Direction.UP){
			for(int i=1;i<=disty;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i,g1.point.j+i]);
			}
			
			
			if(secondDirection == Direction.LEFT){
				for(int i=1;i<=distx;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i-i,g1.point.j+disty]);
				}
			}else{
				for(int i=1;i<=distx;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i+i,g1.point.j+disty]);
				}
			}
		}else if(firstDirection == Direction.DOWN){
			for(int i=1;i<=disty;i++){
				toReturn.Add(HexMap.Instance.map[g1.point.i,g1.point.j-i]);
			}
			
			
			if(secondDirection == Direction.LEFT){
				for(int i=1;i<=distx;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i-i,g1.point.j-disty]);
				}
			}else{
				for(int i=1;i<=distx;i++){
					toReturn.Add(HexMap.Instance.map[g1.point.i+i,g1.point.j-disty]);
				}
			}
		}
		
		
		return toReturn;
	}
	
	/// <summary>
	/// Clamps the result to 1..MAP_SIZE-2, inside the fatal edge cells.
	/// </summary>
	private GridProperties getGridAtGivenProperties(GridProperties g1, Direction direction, int distance){
		// For UNKNOWN both indices stay as they are, and g1's own cell is returned.
		int i = g1.point.i;
		int j = g1.point.j;
		
		
		if(direction == Direction.LEFT){
			i = g1.point.i-distance;
			if(i<1) i=1;
		}else if(direction == Direction.RIGHT){
			i = g1.point.i+distance;
			if(i >=HexMap.Instance.MAP_SIZE-1 ) i=HexMap.Instance.MAP_SIZE-2;
		}else if(direction == Direction.UP){
			j = g1.point.j+distance;
			if(j>=HexMap.Instance.MAP_SIZE-1 ) j=HexMap.Instance.MAP_SIZE-2;
		}else if(direction == Direction.DOWN){
			j = g1.point.j-distance;
			if(j<1) j=1;
		}
		
		return HexMap.Instance.map[i,j];
	}
	
	private GridProperties getNextGridAccordingToDirection(GridProperties g1, Direction direction){
		return getGridAtGivenProperties(g1, direction, 1);
	}
	
	/// <summary>
	/// Steps one cell opposite leavingDirection; UNKNOWN returns startGrid unchanged.
	/// </summary>
	private GridProperties getEntraceGridForTravel(GridProperties startGrid){
		if(leavingDirection == Direction.LEFT){
			return HexMap.Instance.map [startGrid.point.i + 1, startGrid.point.j];
		}else if(leavingDirection == Direction.RIGHT){
			return HexMap.Instance.map [startGrid.point.i - 1, startGrid.point.j];
		}else if(leavingDirection == Direction.UP){
			return HexMap.Instance.map [startGrid.point.i, startGrid.point.j - 1];
		}else if(leavingDirection == Direction.DOWN){
			return HexMap.Instance.map [startGrid.point.i, startGrid.point.j + 1];
		}
		
		return startGrid;
	}
	
	/// <summary>
	/// Near an edge (index at most 1 or at least MAP_SIZE-1), the direction toward that edge is
	/// dropped. Only the first matching test applies, so a corner drops just one direction.
	/// </summary>
	private Direction getRandomDirection(GridProperties currentGp){
		if(currentGp.point.i<=1){
			List<Direction> directions = new List<Direction>{Direction.RIGHT,Direction.UP,Direction.DOWN};
			return directions[Random.Range(0,3)];
		}else if(currentGp.point.i>=HexMap.Instance.MAP_SIZE-1){
			
			List<Direction> directions = new List<Direction>{Direction.LEFT,Direction.UP,Direction.DOWN};
			return directions[Random.Range(0,3)];
		}else if(currentGp.point.j<=1){
			List<Direction> directions = new List<Direction>{Direction.LEFT,Direction.RIGHT,Direction.UP};
			return directions[Random.Range(0,3)];
		}else if(currentGp.point.j>=HexMap.Instance.MAP_SIZE-1){			
			List<Direction> directions = new List<Direction>{Direction.LEFT,Direction.RIGHT,Direction.DOWN};
			return directions[Random.Range(0,3)];
		}
		
		List<Direction> allDirections = new List<Direction>{Direction.LEFT,Direction.RIGHT,Direction.UP,Direction.DOWN};
		return allDirections[Random.Range(0,4)];
	}

	/// <summary>
	/// UNKNOWN and any other value map to UNKNOWN.
	/// </summary>
	private Direction getOppositeOfDirection(Direction direction){
		if(direction == Direction.LEFT){
			return Direction.RIGHT;
		}else if(direction == Direction.RIGHT){
			return Direction.LEFT;
		}else if(direction == Direction.UP){
			return Direction.DOWN;
		}else if(direction == Direction.DOWN){
			return Direction.UP;
		}
		
		return Direction.UNKNOWN;
	}
}
