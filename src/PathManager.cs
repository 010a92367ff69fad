/*
 * Finds the map cells enclosed by a ring of cells on the hex grid. It copies the ring's bounding
 * box, plus a one-cell margin, into a temporary grid and flood-fills from a margin corner through
 * hex neighbours. Cells the fill cannot reach, other than the ring itself, are returned in map
 * indexes. All state is static and is rewritten on each call.
 */
using System.Collections.Generic;
using UnityEngine;
public class PathManager
{
    /// <summary>
    /// 0 means untouched, 1 a ring cell and 3 reached by the fill. The temporary index is the map
    /// index minus MOST_LEFT or MOST_BOTTOM, plus 1.
    /// </summary>
    private static int[,] tempMap;

    /// <summary>
    /// These four are overwritten by getPointToFill before use.
    /// </summary>
    private static int MOST_LEFT = 10;  /* LEFT , 2,0 */
    private static int MOST_RIGHT = 15; /* RIGHT , 4,4 */
    private static int MOST_TOP = 17;    /* TOP , 3,4 */
    private static int MOST_BOTTOM = 10; /* BOTTOM 3,1 */


    /// <summary>
    /// Types 0 and 3 give the smallest i and j, and types 1 and 2 the largest, so the list needs at
    /// least one cell to give a usable box.
    /// </summary>
    private static int getMostValue(int type, List<GridProperties> redCellList)
    {
        int returnValue = 0;

        if (type == 0)
        { //Most left
            returnValue = HexMap.Instance.MAP_SIZE - 1 ;
            foreach (GridProperties redCell in redCellList)
            {
                if (redCell.point.i < returnValue)
                {

                    returnValue = redCell.point.i;
                }
            }
        }
        else if (type == 1)
        { //Most Right
            returnValue = 0;
            foreach (GridProperties redCell in redCellList)
            {
                if (redCell.point.i > returnValue)
                {

                    returnValue = redCell.point.i;
                }
            }
        }
        else if (type == 2)
        { //Most Top
            returnValue = 0;
            foreach (GridProperties redCell in redCellList)
            {
                if (redCell.point.j > returnValue)
                {

                    returnValue = redCell.point.j;
                }
            }
        }
        else if (type == 3)
        { //Most Bottom
            returnValue = HexMap.Instance.MAP_SIZE - 1 ;
            foreach (GridProperties redCell in redCellList)
            {
                if (redCell.point.j < returnValue)
                {

                    returnValue = redCell.point.j;
                }
            }
        }



        return returnValue;
    }


/// <summary>
/// Gets the point to fill. NOTE THAT IT NEES HEX MAP TO BE A SQUARE WITH BOTH OFFSETS EQUAL(!). If needed to change this , just call this method from HexMap and pass hte arguments
/// </summary>
/// <param name="redCellList">Red cell list.</param>
public static List<Point> getPointToFill(List<GridProperties> redCellList)
    {
        // Example: the six neighbours of odd-row cell (41, 41) give a 40..42 box on both axes and
        // a 5 × 5 temporary grid. Only (41, 41) stays 0 after the fill.
        PathManager.MOST_LEFT = PathManager.getMostValue(0, redCellList);
        PathManager.MOST_RIGHT = PathManager.getMostValue(1, redCellList);
        PathManager.MOST_TOP = PathManager.getMostValue(2, redCellList);
        PathManager.MOST_BOTTOM = PathManager.getMostValue(3, redCellList);
        PathManager.createTempArrayAndReverseFill(redCellList);

        List<Point> returnList = new List<Point>();
        for (int y =0; y< tempMap.GetLength(1); y++)
        {
            for (int x = 0; x < tempMap.GetLength(0) ; x++)
            {
                if (tempMap[x, y] == 0)
                {

                    returnList.Add(new Point(x + PathManager.MOST_LEFT - 1, y + PathManager.MOST_BOTTOM -1));
                }
            }
        }

        return returnList;
    }


    private static void createTempArrayAndReverseFill(List<GridProperties> redCellList)
    {
        // The +2 adds a margin on each side, so the fill's starting corner is never a ring cell
        // and the fill can travel around the outside.
        int iLength = PathManager.MOST_RIGHT - PathManager.MOST_LEFT + 1 +2;
        int jLength = PathManager.MOST_TOP - PathManager.MOST_BOTTOM + 1 +2;

        PathManager.tempMap = new int[iLength, jLength];

        for (int i =0; i< iLength ; i++)
        {
            for (int j =0; j < jLength; j++)
            {
                PathManager.tempMap[i, j] = 0;
            }
        }

        foreach(GridProperties redCell in redCellList)
        {
            int iRedCellIndex = redCell.point.i;
            int jRedCellindex = redCell.point.j;
            PathManager.tempMap[iRedCellIndex - PathManager.MOST_LEFT + 1, jRedCellindex - PathManager.MOST_BOTTOM + 1] = 1;
        }


        PathManager.fill(0, jLength-1);
    }

    /// <summary>
    /// The recursion stops at the grid edge and at any non-zero cell, so ring cells block it and
    /// visited cells are not visited again.
    /// </summary>
    private static void fill(int i, int j)
    {
        if (i >=0 && i < PathManager.tempMap.GetLength(0) && j >=0 && j < PathManager.tempMap.GetLength(1)) { 

           if (PathManager.tempMap[i, j] == 0)
            {
                PathManager.tempMap[i, j] = 3;
                // Parity comes from the map row, so the neighbours match HexMap: even rows reach
                // diagonally to i-1 and i, and odd rows to i and i+1.
                if ((j + PathManager.MOST_BOTTOM -1) % 2 == 0)
                {
                    PathManager.fill(i - 1, j);
                    PathManager.fill(i + 1, j);
                    PathManager.fill(i, j - 1);
                    PathManager.fill(i-1, j - 1);
                    PathManager.fill(i, j + 1);
                    PathManager.fill(i-1, j + 1);
                }
                else
                {
                    PathManager.fill(i - 1, j);
                    PathManager.fill(i + 1, j);
                    PathManager.fill(i, j - 1);
                    PathManager.fill(i + 1, j - 1);
                    PathManager.fill(i, j + 1);
                    PathManager.fill(i + 1, j + 1);
                }
            }
        }
    }


}
