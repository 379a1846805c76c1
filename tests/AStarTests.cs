/*
 * Tests the A* search on text grids and on an unbounded grid: Over builds a neighbour function
 * from rows, and Run repeats FindPath until it reports the search done.
 */
using System.Collections.Generic;
using Xunit;

public class AStarTests {
	/// <summary>
	/// A search over rows of text, '#' for a wall, bounded by the rows' edges.
	/// </summary>
	static AStar Over(params string[] rows) {
		return new AStar(n => {
			List<AStarNode> list = new List<AStarNode>();
			foreach (int[] d in new[] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } }) {
				int x = n.x + d[0], y = n.y + d[1];
				if (y >= 0 && y < rows.Length && x >= 0 && x < rows[y].Length && rows[y][x] != '#')
					list.Add(new AStarNode(x, y));
			}
			return list;
		});
	}

	static bool Run(AStar a, int x0, int y0, int x1, int y1, out List<AStarNode> path) {
		bool found;
		// FindPath returns false while the search is unfinished, so this loops until it ends and
		// then reads found.
		while (!a.FindPath(x0, y0, x1, y1, out path, out found)) {
		}
		return found;
	}

	[Fact]
	public void FindsTheShortestWayRoundWallsAndNoneToAWalledInEnd() {
		List<AStarNode> path;
		// Column 2 is walled in the top two rows, so the path detours through the bottom row: nine
		// nodes from (0,0) to (4,0).
		Assert.True(Run(Over("..#..", "..#..", "....."), 0, 0, 4, 0, out path));
		Assert.Equal(9, path.Count);
		Assert.Equal("0 0", path[0].x + " " + path[0].y);
		Assert.Equal("4 0", path[8].x + " " + path[8].y);
		for (int i = 1; i < path.Count; i++) {
			Assert.Equal(1, path[i].DistanceTo(path[i - 1]));
			Assert.False(path[i].x == 2 && path[i].y < 2);
		}

		Assert.True(Run(Over("...", "...", ".#.", "...", "##.", "..."), 1, 0, 0, 5, out path));
		Assert.Equal(9, path.Count);

		// The end (3,0) is walled on its left, its right and below.
		Assert.False(Run(Over("..#.#", "..###", "....."), 0, 0, 3, 0, out path));
		Assert.Null(path);
	}

	[Fact]
	public void SearchesAcrossCallsUntilItsBudgetRunsOutAndClearDropsTheSearch() {
		AStar a = new AStar(n => new List<AStarNode> { new AStarNode(n.x + 1, n.y), new AStarNode(n.x - 1, n.y), new AStarNode(n.x, n.y + 1), new AStarNode(n.x, n.y - 1) });
		List<AStarNode> path;
		bool found;
		// A far goal on the unbounded grid is not reached in one call, and the open and closed
		// sets stay filled for the next call.
		Assert.False(a.FindPath(0, 0, 100000, 3, out path, out found));
		Assert.NotEmpty(a.GetOpenSet());
		Assert.NotEmpty(a.GetClosedSet());
		a.Clear();
		Assert.Null(a.GetOpenSet());

		a.remainingTime = 0.05;
		int calls = 1;
		while (!a.FindPath(0, 0, 100000, 3, out path, out found))
			calls++;
		Assert.True(calls > 1);
		Assert.False(found);
		Assert.Null(path);
	}
}
