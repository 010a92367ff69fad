/*
 * Builds and owns one square grid of hexagonal cells that survives scene loads, and answers
 * position and placement queries on it. Start places one prefab per cell at a world position from
 * HexOffset and stores each cell's data in map, indexed 0 to MAP_SIZE-1. getHexagonIndexes
 * reverses that layout to turn a world point back into those indexes. The two base pickers draw
 * random centres, use isGridRangeAllEmpty to require a square of unowned cells around each one,
 * and return the cells of a small hex-shaped patch. Odd rows sit half a cell to the right, and
 * every neighbour lookup here depends on that.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class HexMap : MonoBehaviour
{
	
	/// <summary>
	/// Set by the first HexMap to wake. Any later copy destroys its own GameObject in Awake, so
	/// Instance keeps pointing at the first one.
	/// </summary>
	private static HexMap instance = null;
	
    public	Player player = null;
	
	public static HexMap Instance	{
		get { return instance; }
	}
	
	
	 void Awake ()
	{
		if(instance != null && instance != this)	{
			Destroy (this.gameObject);	
			return;
		}
		
		instance = this;
		DontDestroyOnLoad (this.gameObject);
		
	}
	
    public Transform spawnThis;

    private float offsetX, offsetY;
    /// <summary>
    /// Indexed [i, j], where i = x + MAP_SIZE/2 and j = y + MAP_SIZE/2 for the grid coordinates
    /// used in Start. It stays null until Start runs.
    /// </summary>
    public GridProperties[,] map;
	/// <summary>
	/// Not serialized, so the value 80 from the initializer is used rather than a value saved in
	/// the inspector.
	/// </summary>
	[System.NonSerialized]
	public int MAP_SIZE = 80;

    // Start is called before the first frame update
    void Start()
    {
      
  

        map = new GridProperties[MAP_SIZE, MAP_SIZE];
     
        bool flatTop = true;
        float size = 0.5f;


        //offset to get the position of the neighbour hexagons
        this.offsetX = (flatTop ? (size / (Mathf.Sqrt(3) / 2)) : size) * Mathf.Sqrt(3);
        // With size 0.5 and flatTop, the shared factor is 0.5 / 0.866 ≈ 0.577. That gives offsetX
        // = 0.577 × 1.732 = 1.0 and offsetY = 0.577 × 1.5 ≈ 0.866, so cells are one unit apart
        // along a row and rows are about 0.866 apart.
        this.offsetY = (flatTop ? (size / (Mathf.Sqrt(3) / 2)) : size) * 1.5f;


        /*
        * Main function to create a Hexagonal Grid (offset Y is MOST IMPORTANT)
        * this offset is the difference between one offset of an hexagon and its neighbours
        */

        int offsetX_ = MAP_SIZE /2;
        int offsetY_ = MAP_SIZE / 2;
        // Grid coordinates run from -MAP_SIZE/2 to MAP_SIZE/2 - 1, so with 80 each axis spans
        // -40..39 and the world origin falls near the middle of the map.
        for (int x = -offsetX_; x < offsetX_; x++)
        {
            for (int y = -offsetY_; y < offsetY_; y++)
            {
                Vector2 offset = HexOffset(x, y);//the position of the neigbours with the offsetX&Y
                Vector3 position = new Vector3(offset.x, offset.y, 1.0f);//the position of one grid


                //create a gameobject at the position provided from before
                Transform myTransform = Instantiate(spawnThis, position, Quaternion.identity);
                // Held under the map, so the cells outlive a scene reload as the map does.
                myTransform.parent = transform;
                GameObject myHexagon = myTransform.gameObject;

                GridProperties cellMap = new GridProperties();
                // The prefab needs a SpriteRenderer, because border cells are recoloured through
                // it below.
                cellMap.sprite = myHexagon.GetComponent<SpriteRenderer>();
				// Shifting by MAP_SIZE/2 turns grid coordinates into array indexes; for example, x
				// = -40, y = 3 becomes point (0, 43).
				cellMap.point = new Point(x + MAP_SIZE/2, y + MAP_SIZE / 2);
				// -1 means unowned, and it is the value that isGridRangeAllEmpty, areRowsAvailable
				// and the base pickers treat as free.
				cellMap.playerId = -1;
				cellMap.isInBase = false;
				
				// The outermost ring (index 0 or MAP_SIZE-1 on either axis) is tinted red. Only
				// the sprite changes; the cell stays unowned.
				if (x == -offsetX_ || x == offsetX_ - 1 || y == -offsetY_ || y == offsetY_ - 1)
                {
					cellMap.sprite.color = Color.red;
				}
				map[cellMap.point.i,cellMap.point.j]= cellMap;
			}
        }
    }
	



    /// <summary>
    /// Needs offsetX and offsetY, which Start sets first. Even rows use x × offsetX directly, while
    /// odd rows (negative odd rows too, through Mathf.Abs) are shifted half a cell to the right.
    /// With offsetX 1 and offsetY ≈ 0.866, (2, 0) maps to (2, 0) and (2, 1) maps to (2.5, 0.866).
    /// </summary>
    public Vector2 HexOffset(int x, int y)
    {
        Vector2 pos = Vector2.zero;//position of the hexagon grid.
        if (Mathf.Abs(y) % 2 == 0)// y offset ,to avoid grid overlapping
        {
            pos.x = x * (this.offsetX);
            pos.y = y * (this.offsetY);

        }
        else
        {
            pos.x = x * (this.offsetX) + ((pos.x >= 0) ? 0.5f : -0.5f);
            pos.y = y * (this.offsetY);
        }
        return pos;
    }


    /// <summary>
    /// Returns null, with a log line, when the computed indexes fall outside 0..MAP_SIZE-1, such as
    /// for a point beyond the outer ring.
    /// </summary>
    public GridProperties getGridPropertiesByPosition(Vector3 mousePosition)
    {
        Vector3 indexes =  getHexagonIndexes(mousePosition);
        if (indexes.x >= 0 && (int)indexes.x < MAP_SIZE && indexes.y >= 0 && (int)indexes.y < MAP_SIZE)
        {
                GridProperties cell = map[(int)indexes.x, (int)indexes.y];
                if (cell != null)
                {
                    return cell;
                }
        }
        Debug.Log(" $$$ Returning null. WRONG");
        return null;
    }

    /// <summary>
    /// Reverses HexOffset. The row comes from rounding |y| / offsetY, the column is rounded on even
    /// rows and corrected for the half-cell shift on odd rows, then the input's signs are applied
    /// and MAP_SIZE/2 is added. The result holds i in x and j in y. Example: (2.6, 0.9) gives j =
    /// (0.9 + 0.433) / 0.866 ≈ 1.54 → 1, which is odd, so i = (int)2.6 = 2, giving (42, 41), the
    /// cell drawn at (2.5, 0.866).
    /// </summary>
    public Vector3 getHexagonIndexes(Vector3 mousePosition)
    {
        Vector3 returnValues = Vector3.zero;
        int j = 0, i = 0;

        //******* the j coordinate
        if (mousePosition.x >= 0)
        {
            j = (int)((Mathf.Abs(mousePosition.y) + this.offsetY / 2) / this.offsetY);
            if (j % 2 == 0)
            {
                i = (int)((Mathf.Abs(mousePosition.x) + this.offsetX / 2) / this.offsetX);
            }
            else
            {
                // Odd-row cells are centred at i + 0.5, so truncating instead of rounding picks
                // the cell whose centre is nearest.
                i = (int)(Mathf.Abs(mousePosition.x) / this.offsetX);
            }
        }
        else
        {
            j = (int)( (Mathf.Abs(mousePosition.y) + this.offsetY / 2) / this.offsetY );
            if (j % 2 == 0)
            {
                i = (int)((Mathf.Abs(mousePosition.x) + this.offsetX / 2) / this.offsetX);
            }
            else
            {
                // On an odd row with negative x, grid column -i is centred at -i + 0.5, so the
                // truncated value is raised by one; x = -0.5 gives (int)(0.5 + 1) = 1, which is
                // column -1.
                i = (int)(Mathf.Abs(mousePosition.x) / this.offsetX +1);
            }
        }



        int offsetSignX = 1, offsetSignY = 1;// needs to set if the offsets must be negative or not in the final result
        // An input of exactly 0 gets sign -1. This is harmless, because i or j is then 0.
        if (mousePosition.x <= 0)
        {
            offsetSignX = -1;
        }
        if (mousePosition.y <= 0)
        {
            offsetSignY = -1;
        }


        returnValues.x = (i * offsetSignX) + MAP_SIZE/2;
        returnValues.y = (j * offsetSignY) + MAP_SIZE / 2;


        return returnValues;
    }

    // Update is called once per frame
    void Update()
    {
    }
	
	/// <summary>
	/// Returns true only when the centre is unowned, the square from centre-minDistance to
	/// centre+minDistance stays inside indexes 1..MAP_SIZE-1, and every cell in that square is
	/// unowned. The centre must be a valid index, since it is read before the bounds tests.
	/// </summary>
	private bool isGridRangeAllEmpty (int iIndex, int jIndex, int minDistance)
	{
		if (map[iIndex, jIndex].playerId != -1)
		{
			return false;
		}

		// Example with MAP_SIZE 80 and minDistance 7: i = 7 fails (0 < 1) and i = 73 fails (80 >
		// 79), so only 8..72 can pass.
		if (iIndex-minDistance < 1 || iIndex + minDistance > MAP_SIZE-1 )
		{
			return false;
		}

		if (jIndex - minDistance < 1 || jIndex + minDistance > MAP_SIZE - 1)
		{
			return false;
		}

		int xMin = iIndex-minDistance;
		int yMin = jIndex - minDistance;
		int xMax = iIndex + minDistance;
		int yMax = jIndex + minDistance;

		// With minDistance 2 the rows and columns checked run from centre-2 to centre+2.
		for (int i = xMin; i <= xMax; i++)
		{
			for (int j = yMin; j <= yMax; j++)
			{
				if (map[i,j].playerId != -1)
				{
					return false;
				}
			}
		
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns seven cells, the centre first and then its six hex neighbours. isMyPlayer requires a
	/// clear radius of 7 instead of 2. The loop keeps drawing until a centre passes. The cells are
	/// returned without setting playerId, so later calls still treat them as free until something
	/// else sets it.
	/// </summary>
	public List<GridProperties> getRandomEmptyStartingBase (bool isMyPlayer){
		List<GridProperties> fillWithStartingBase = new List<GridProperties>();
		int minRadial =2;
		if (isMyPlayer)
		{
			minRadial = 7;
		}
		while (fillWithStartingBase.Count == 0)
		{
			// Integer Random.Range excludes the upper bound, so centres fall in 6..73 for MAP_SIZE
			// 80.
			int iIndex = Random.Range(6, MAP_SIZE-6);
			int jIndex = Random.Range(6, MAP_SIZE-6);
			if (jIndex%2 == 0)
			{
				if (isGridRangeAllEmpty(iIndex, jIndex, minRadial))
				{
					fillWithStartingBase.Add(map[iIndex, jIndex]);
                    // Odd rows are shifted right, so an even row's diagonal neighbours are at i-1
                    // and i; centre (20, 30) adds (20,29), (19,29), (20,31) and (19,31).
                    int left = jIndex % 2 == 0 ? 1 : 0;

					fillWithStartingBase.Add(map[iIndex-1, jIndex]);
					fillWithStartingBase.Add(map[iIndex+1, jIndex]);
					fillWithStartingBase.Add(map[iIndex, jIndex-1]);
					fillWithStartingBase.Add(map[iIndex- left, jIndex-1]);
					fillWithStartingBase.Add(map[iIndex , jIndex+1]);
                    fillWithStartingBase.Add(map[iIndex - left, jIndex + 1]);

                    return fillWithStartingBase;
				}
			}
			else
			{
				if (isGridRangeAllEmpty(iIndex, jIndex, minRadial))
				{
                    fillWithStartingBase.Add(map[iIndex, jIndex]);
                    // From an odd row the rows above and below lie half a cell left, so the
                    // diagonal neighbours are at i and i+1.
                    int left = jIndex % 2 == 1 ? 1 : 0;
                    fillWithStartingBase.Add(map[iIndex - 1, jIndex]);
                    fillWithStartingBase.Add(map[iIndex + 1, jIndex]);
                    fillWithStartingBase.Add(map[iIndex, jIndex - 1]);
                    fillWithStartingBase.Add(map[iIndex + left, jIndex - 1]);
                    fillWithStartingBase.Add(map[iIndex, jIndex + 1]);
                    fillWithStartingBase.Add(map[iIndex + left, jIndex + 1]);

                    return fillWithStartingBase;
				}
			}
			
		}
		
		return fillWithStartingBase;
	}


    /// <summary>
    /// Must only be called if range from left and from y are correct (SHOULD BE CALLED WITH IF STATEMENT !)
    /// </summary>
    /// <param name="iIndex"></param>
    /// <param name="jIndex"></param>
    /// <param name="rangeToLeft"></param>
    /// <param name="rangeToRight"></param>
    /// <returns></returns>
    public bool areRowsAvailable(int iIndex, int jIndex, int rangeToLeft, int rangeToRight)
    {
        // Returns false at the first owned cell in the span. The loop also stops before index
        // MAP_SIZE-1 and does not run at all when the first index is negative; cells skipped that
        // way are not checked, and the result is then true.
        for(int i= iIndex - rangeToLeft; i <= iIndex + rangeToRight && i<MAP_SIZE -1 && i >= 0; i++)
        {
            if (map[i, jIndex].playerId != -1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Must only be called if range from left and from y are correct (SHOULD BE CALLED WITH IF STATEMENT !)
    /// </summary>
    /// <param name="iIndex"></param>
    /// <param name="jIndex"></param>
    /// <param name="rangeToLeft"></param>
    /// <param name="rangeToRight"></param>
    /// <returns></returns>
    public List<GridProperties> getRowsAvailable(int iIndex, int jIndex, int rangeToLeft, int rangeToRight)
    {
        List<GridProperties> returnList = new List<GridProperties>();
        // Ownership is not checked here, and the list is cut short or left empty under the same
        // loop bounds as areRowsAvailable.
        for (int i = iIndex - rangeToLeft; i <= iIndex + rangeToRight && i < MAP_SIZE - 1 && i >= 0; i++)
        {
            returnList.Add(map[i, jIndex]);
        }
        return returnList;
    }

    /// <summary>
    /// Returns the 37 cells of a radius-3 hex patch, built row by row: 7 cells on the centre row, 6
    /// on rows ±1, 5 on rows ±2 and 4 on rows ±3. The clear square that isGridRangeAllEmpty
    /// requires (radius 5, or 6 for isMyPlayer) covers every one of those cells.
    /// </summary>
    public List<GridProperties> getRandomBiggerEmptyStartingBase(bool isMyPlayer)
    {
        List<GridProperties> fillWithStartingBase = new List<GridProperties>();
        int MIN_RADIAL = 5;
        if (isMyPlayer)
        {
            MIN_RADIAL = 6;
        }
        while (fillWithStartingBase.Count == 0)
        {
            // Centres fall in 7..64 for MAP_SIZE 80, so every span below stays inside the map and
            // getRowsAvailable never truncates it.
            int iIndex = Random.Range(7, MAP_SIZE - 15);
            int jIndex = Random.Range(7, MAP_SIZE - 15);
            if (jIndex % 2 == 0)
            {
                if (this.isGridRangeAllEmpty(iIndex, jIndex, MIN_RADIAL))
                {


                    List<GridProperties> rowA = this.getRowsAvailable(iIndex, jIndex, 3,3);
                    // Around an even centre row, the odd rows ±1 are shifted right, so their six
                    // cells run from i-3 to i+2, and rows ±3 run from i-2 to i+1.
                    List<GridProperties> rowB = this.getRowsAvailable(iIndex, jIndex-1 , 3,2);
                    List<GridProperties> rowC = this.getRowsAvailable(iIndex, jIndex+1, 3, 2);

                    
                    List<GridProperties> row2A = this.getRowsAvailable(iIndex, jIndex - 2, 2, 2);
                    List<GridProperties> row2B = this.getRowsAvailable(iIndex, jIndex + 2, 2, 2);

                    List<GridProperties> row3A = this.getRowsAvailable(iIndex, jIndex - 3, 2, 1);
                    List<GridProperties> row3B = this.getRowsAvailable(iIndex, jIndex + 3, 2, 1);

                    

                    fillWithStartingBase.AddRange(rowA);
                    fillWithStartingBase.AddRange(rowB);
                    fillWithStartingBase.AddRange(rowC);

                    fillWithStartingBase.AddRange(row2A);
                    fillWithStartingBase.AddRange(row2B);

                    fillWithStartingBase.AddRange(row3A);
                    fillWithStartingBase.AddRange(row3B);



                    return fillWithStartingBase;
                }
            }
            else
            {
                if (this.isGridRangeAllEmpty(iIndex, jIndex, MIN_RADIAL))
                {
                    List<GridProperties> rowA = this.getRowsAvailable(iIndex, jIndex, 3, 3);
                    // Around an odd centre row the pattern is mirrored: rows ±1 run from i-2 to
                    // i+3, and rows ±3 run from i-1 to i+2.
                    List<GridProperties> rowB = this.getRowsAvailable(iIndex, jIndex - 1, 2, 3);
                    List<GridProperties> rowC = this.getRowsAvailable(iIndex, jIndex + 1, 2, 3);


                    List<GridProperties> row2A = this.getRowsAvailable(iIndex, jIndex - 2, 2, 2);
                    List<GridProperties> row2B = this.getRowsAvailable(iIndex, jIndex + 2, 2, 2);

                    List<GridProperties> row3A = this.getRowsAvailable(iIndex, jIndex - 3, 1, 2);
                    List<GridProperties> row3B = this.getRowsAvailable(iIndex, jIndex + 3, 1, 2);



                    fillWithStartingBase.AddRange(rowA);
                    fillWithStartingBase.AddRange(rowB);
                    fillWithStartingBase.AddRange(rowC);

                    fillWithStartingBase.AddRange(row2A);
                    fillWithStartingBase.AddRange(row2B);

                    fillWithStartingBase.AddRange(row3A);
                    fillWithStartingBase.AddRange(row3B);

                    return fillWithStartingBase;
                }
                
            }

        }

        return fillWithStartingBase;
    }
}
