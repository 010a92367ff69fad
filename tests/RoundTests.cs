/*
 * Plays rounds frame by frame through GameScene.Run and the Launch helpers, checking the hex map,
 * capturing and filling cells, how players die, how AI players respawn, turbo timing, the
 * leaderboard and the camera. The user's player id is 99 throughout: killPlayer(0, 99) ends the
 * user's round and removeGridFromBase(99, cell) hands a cell to the user. Private AIPlayer members
 * are reached by reflection with the Private flags. Many tests call AiOff first so that no AI
 * trail or capture gets in the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// Pure red (1, 0, 0) marks the deadly border ring, and on a new map it must be the only red.
    /// </summary>
    static bool IsRed(GridProperties cell) => cell.sprite.color.r == 1 && cell.sprite.color.g == 0 && cell.sprite.color.b == 0;

    [Fact]
    public void StartBuildsTheRingedGridAndTheAiPlayersCapture()
    {
        GameScene scene = Launch.Fresh();
        GridProperties[,] map = HexMap.Instance.map;
        Assert.Equal(80, map.GetLength(0));
        Assert.Equal(80, map.GetLength(1));
        // The ring is exactly the outermost rows and columns, indices 0 and 79.
        for (int i = 0; i < 80; i++)
            for (int j = 0; j < 80; j++)
                Assert.Equal(i == 0 || j == 0 || i == 79 || j == 79, IsRed(map[i, j]));

        Assert.Equal(9, scene.game.aiPlayerList.Count);
        Assert.All(scene.game.aiPlayerList, ai => Assert.Equal(37, ai.base_grids.Count));
        // After 20 seconds of play, at least one AI player must have captured more than its
        // starting cells.
        scene.Run(20);
        Assert.Contains(scene.game.aiPlayerList, ai => ai.base_grids.Count > 37);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CellLookupGivesBackEachCellOnEvenAndOddRowsOnBothSides()
    {
        Launch.Fresh();
        HexMap hex = HexMap.Instance;
        foreach (int i in new[] { 1, 2, 3, 38, 39, 40, 41, 42, 77, 78 })
            foreach (int j in new[] { 1, 2, 3, 38, 39, 40, 41, 42, 77, 78 })
            {
                // HexOffset takes coordinates counted from the map centre, 40 being MAP_SIZE / 2
                // as in Launch.Centre; the samples cover cells next to the ring and around the
                // centre, on rows of both parities.
                GridProperties cell = hex.getGridPropertiesByPosition(hex.HexOffset(i - 40, j - 40));
                Assert.Equal((i, j), (cell.point.i, cell.point.j));
            }
    }

    [Fact]
    public void TheFillFindsTheCellInsideARingOfNeighboursOnEvenAndOddRows()
    {
        Launch.Fresh();
        GridProperties[,] map = HexMap.Instance.map;
        foreach (int j in new[] { 30, 31 })
        {
            // Across rows j - 1 and j + 1, the neighbours of column i are i and i - 1 on even rows
            // but i and i + 1 on odd rows; for j = 31 this adds (21, 30) and (21, 32).
            int side = j % 2 == 0 ? -1 : 1;
            List<GridProperties> ring = new List<GridProperties> {
                map[19, j], map[21, j], map[20, j - 1], map[20 + side, j - 1], map[20, j + 1], map[20 + side, j + 1] };
            // The fill must find exactly one enclosed cell, the centre (20, j).
            List<Point> inside = PathManager.getPointToFill(ring);
            Assert.Equal((20, j), (inside.Single().i, inside.Single().j));
        }
    }

    [Fact]
    public void PlayGivesTheUserA37CellBaseTheCameraAndTheTypedName()
    {
        GameScene scene = Launch.Fresh();
        scene.Type("Zeynep");
        Assert.True(scene.Click("Play"));
        scene.Run(0.5f);
        Player me = scene.player;
        Assert.Equal(GameState.InGame, scene.game.gameState);
        Assert.False(scene.ui.endPanel.activeSelf);
        Assert.Equal(37, me.base_grids.Count);
        Assert.All(me.base_grids, cell => Assert.Equal(me.playerColor, cell.sprite.color));
        Assert.Equal(0, me.skin.skinId);
        Vector3 camera = Camera.main.transform.position;
        Assert.Equal(me.transform.position.x, camera.x);
        Assert.Equal(me.transform.position.y, camera.y);
        Assert.Equal("Zeynep", me.Name);

        scene.game.killPlayer(0, 99);
        // An empty name box on the next Play keeps the name typed before.
        scene.Type("");
        scene.Click("Play");
        Assert.Equal("Zeynep", me.Name);
    }

    [Fact]
    public void DraggingTheJoystickTurnsTheHeading()
    {
        GameScene scene = Launch.Fresh();
        scene.Click("Play");
        Assert.True(scene.player.direction.x > 0.99f);
        // The knob's centre is (150, 150) with a reach of 100, as Launch.Steer also assumes: a
        // drag 250 above the centre is clamped to 100, giving (150, 250).
        scene.Drag(150, 400);
        Assert.Equal(new Vector3(150, 250, 0), GameObject.Find("JoystickKnob").transform.position);
        scene.Run(0.5f);
        Assert.True(scene.player.direction.y > 0.99f);
    }

    [Fact]
    public void ClosingALoopCapturesTheEnclosedCellsAndZoomsOut()
    {
        GameScene scene = Launch.Fresh();
        Launch.AiOff(scene);
        scene.Click("Play");
        List<GridProperties> start = scene.player.base_grids.ToList();
        // At 4 units a second, the loop goes right 1.5 s, up 1 s, left 1.5 s and down 1.2 s back
        // into the base.
        Launch.CaptureLoop(scene);

        Player me = scene.player;
        int score = me.getBaseScore();
        Assert.True(score > 60, "score " + score);
        Assert.Empty(me.on_air_grids);
        Assert.All(start, cell => Assert.Contains(cell, me.base_grids));
        Assert.All(me.base_grids, cell => Assert.True(cell.isInBase && cell.playerId == 99));
        Assert.Equal(score, Items.bestScore);
        Assert.Equal("Best Score\n" + score, scene.ui.bestScore.text);
        // The camera size is 5 + (score - 50) * 2/150; a score of 80 gives 5.4.
        Assert.Equal(5f + (score - 50f) * (2f / 150f), Camera.main.orthographicSize, 3);
    }

    /// <summary>
    /// After a death the game is back at the menu, the user owns none of the touched cells, and the
    /// next Play gives a new 37-cell base.
    /// </summary>
    static void AssertDiedAndPlaysAgain(GameScene scene, List<GridProperties> touched)
    {
        Assert.Equal(GameState.Menu, scene.game.gameState);
        Assert.True(scene.ui.endPanel.activeSelf);
        Assert.Empty(scene.player.base_grids);
        Assert.All(touched, cell => Assert.NotEqual(99, cell.playerId));
        Assert.True(scene.Click("Play"));
        Assert.Equal(37, scene.player.base_grids.Count);
    }

    [Fact]
    public void ThePlayerDiesAtTheBorderOnItsOwnTrailAndWhenAnAiCutsItsTrail()
    {
        GameScene scene = Launch.Fresh();
        Launch.AiOff(scene);
        scene.Click("Play");
        List<GridProperties> touched = scene.player.base_grids.ToList();
        // The player heads straight for the nearer of the top and bottom borders, and the test
        // expects 12 seconds to be enough to reach the ring.
        Launch.Steer(scene, 0, scene.player.transform.position.y < 0 ? -1 : 1, 12);
        AssertDiedAndPlaysAgain(scene, touched);

        touched = scene.player.base_grids.ToList();
        Launch.Steer(scene, 1, 0, 1.5f);
        Launch.Steer(scene, 0, 1, 1f);
        // The short 0.5 s left leg makes the downward leg cross the trail laid on the way up
        // rather than reach the base; those trail cells are recorded before the crossing.
        Launch.Steer(scene, -1, 0, 0.5f);
        touched.AddRange(scene.player.on_air_grids);
        Launch.Steer(scene, 0, -1, 1.5f);
        AssertDiedAndPlaysAgain(scene, touched);

        Launch.Steer(scene, 1, 0, 1.5f);
        touched = scene.player.base_grids.Concat(scene.player.on_air_grids).ToList();
        Player ai = scene.game.aiPlayerList[0];
        ai.gameObject.SetActive(true);
        scene.Run(0.5f);
        // The reactivated AI player is put on the user's second trail cell, which cuts the trail.
        ai.transform.position = Launch.Centre(scene.player.on_air_grids[1]);
        scene.Run(1 / 60f);
        AssertDiedAndPlaysAgain(scene, touched);
    }

    [Fact]
    public void CuttingAnAiTrailKillsItAndItRespawnsWithASmallBase()
    {
        GameScene scene = Launch.Fresh();
        scene.Click("Play");
        Player ai = Launch.CutAnAiTrail(scene);
        Assert.Equal(7, ai.base_grids.Count);
        Assert.Empty(ai.on_air_grids);
        // The kill is counted for the cut-a-trail mission.
        Assert.Equal(1, scene.player.mission_killedAiCount);
        Assert.Equal(GameState.InGame, scene.game.gameState);

        // The new life plans one fresh loop of four waypoints from the new base.
        var route = (List<GridProperties>)typeof(AIPlayer).GetField("travelList", Private).GetValue(ai);
        // The route is planned on a later frame, so the test waits up to 60 frames for it.
        for (int i = 0; i < 60 && route.Count == 0; i++) scene.Run(1 / 60f);
        Assert.Equal(4, route.Count);
        Assert.Contains(route.Last(), ai.base_grids);
    }

    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void AnAiWaypointPastTheRightOrTopEdgeStopsShortOfTheFatalRing()
    {
        AIPlayer ai = (AIPlayer)Launch.Fresh().game.aiPlayerList[0];
        MethodInfo waypoint = typeof(AIPlayer).GetMethod("getGridAtGivenProperties", Private);
        GridProperties[,] map = HexMap.Instance.map;
        // Five cells right of column 76 would reach 81, beyond the map; the waypoint must stop at
        // 78, one short of the ring at 79, and the same holds going up.
        var right = (GridProperties)waypoint.Invoke(ai, new object[] { map[76, 40], Direction.RIGHT, 5 });
        var up = (GridProperties)waypoint.Invoke(ai, new object[] { map[40, 76], Direction.UP, 5 });
        Assert.Equal((78, 40), (right.point.i, right.point.j));
        Assert.Equal((40, 78), (up.point.i, up.point.j));
    }

    [Fact]
    public void CapturedCellsLeaveTheirBaseAndAPlayerLeftWithNoneDies()
    {
        GameScene scene = Launch.Fresh();
        scene.Click("Play");
        Player ai = scene.game.aiPlayerList[3];
        List<GridProperties> aiBase = ai.base_grids.ToList();
        // Taking 36 of the AI player's 37 cells leaves one.
        foreach (GridProperties cell in aiBase.Take(36)) scene.game.removeGridFromBase(99, cell);
        Assert.Single(ai.base_grids);
        scene.game.removeGridFromBase(99, aiBase[36]);
        // Taking the last cell respawns the AI player with 7 cells that leave out the cell taken,
        // and the round goes on.
        Assert.Equal(7, ai.base_grids.Count);
        Assert.DoesNotContain(aiBase[36], ai.base_grids);
        Assert.False(scene.ui.endPanel.activeSelf);
        Assert.Equal(GameState.InGame, scene.game.gameState);

        // Taking every cell of the user's base ends the round.
        foreach (GridProperties cell in scene.player.base_grids.ToList()) scene.game.removeGridFromBase(3, cell);
        Assert.True(scene.ui.endPanel.activeSelf);
        Assert.Equal(GameState.Menu, scene.game.gameState);
    }

    static float Step(GameScene scene)
    {
        // The player is moved back onto a base cell so that the one-frame move is measured inside
        // the base, away from trails and borders.
        Vector3 before = scene.player.transform.position = Launch.Centre(scene.player.base_grids[0]);
        scene.Run(1 / 60f);
        return (scene.player.transform.position - before).magnitude;
    }

    [Fact]
    public void TurboGoesHalfAsFastAgainForItsTimeThenReloads()
    {
        GameScene scene = Launch.Fresh();
        Launch.AiOff(scene);
        scene.Click("Play");
        // 4/60 units per 1/60 s frame is 4 units a second.
        Assert.Equal(4f / 60, Step(scene), 3);

        Assert.True(scene.Click("Turbo"));
        // A second press fails while turbo is running.
        Assert.False(scene.Click("Turbo"));
        // 6/60 per frame is 1.5 times the normal speed.
        Assert.Equal(6f / 60, Step(scene), 3);
        // The turbo time is 2 + 0.8 * 5 = 6 s; holding 5.9 s plus the Step frames leaves it just
        // short of the end.
        Launch.Hold(scene, 2f + 0.8f * 5 - 0.1f);
        Assert.Equal(6f / 60, Step(scene), 3);
        Launch.Hold(scene, 0.1f);
        Assert.Equal(4f / 60, Step(scene), 3);

        // About 6.05 s have passed since the press (three Step frames plus 5.9 s and 0.1 s of
        // holds), so this run stops 0.1 s before the 45 s reload and the next 0.2 s passes it.
        scene.Run(45 - 6.05f - 0.1f);
        Assert.False(scene.buttons["Turbo"].interactable);
        scene.Run(0.2f);
        Assert.True(scene.Click("Turbo"));
    }

    [Fact]
    public void TheLeaderboardShowsTheTopFiveAndTheScoreEverySecond()
    {
        GameScene scene = Launch.Fresh();
        Launch.AiOff(scene);
        scene.Type("Zeynep");
        scene.Click("Play");
        // Cut back to 7-cell bases, every AI player scores less than the user's 37 cells.
        foreach (Player ai in scene.game.aiPlayerList) scene.game.killPlayer(99, ai.PLAYER_ID);
        scene.Run(0.9f);
        // The score label is empty until the first one-second refresh: still blank at 0.9 s,
        // filled by 1.1 s.
        Assert.Equal("", Launch.Text("GameScore").text);
        scene.Run(0.2f);
        string[] lines = Launch.Text("LeaderList").text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(5, lines.Length);
        // The user is first, wrapped in a colour tag; each following line ends with an AI player's
        // score, in descending order.
        Assert.Equal("<color=#DE4D4EFF>Zeynep</color>", lines[0]);
        IEnumerable<int> top = scene.game.aiPlayerList.Select(p => p.getBaseScore()).OrderByDescending(s => s).Take(4);
        Assert.Equal(top, lines.Skip(1).Select(l => int.Parse(l.Split(' ').Last())));
        Assert.Equal("Score\n37", Launch.Text("GameScore").text);
    }

    [Fact]
    public void ScreenBordersSurroundThePlayer()
    {
        GameScene scene = Launch.Fresh();
        scene.Click("Play");
        Vector3 at = scene.player.transform.position;
        ScreenBorder border = scene.player.GetScreenBorders();
        // An orthographic size of 5 is the half height, and a 16:9 screen makes the half width 5 *
        // 16/9.
        Assert.Equal(at.x - 5 * 16f / 9, border.minX, 3);
        Assert.Equal(at.x + 5 * 16f / 9, border.maxX, 3);
        Assert.Equal(at.y - 5, border.minY, 3);
        Assert.Equal(at.y + 5, border.maxY, 3);
    }
}
