/*
 * Runs a grid A* search over integer (x, y) nodes and spreads the work over several calls, so no
 * single call spends more than a short time slice. The caller supplies the neighbor function.
 * FindPath keeps open and closed lists ordered by f = g + h, where h is the Manhattan distance. It
 * also keeps a cameFrom map, which GetPath walks back from the goal. The search state stays in
 * fields between calls, so FindPath is called repeatedly until it returns true. Clear discards an
 * unfinished search.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AStarNode: IComparable<AStarNode>, IEquatable<AStarNode> {
	public int x, y, f, g, h;

	public AStarNode(int _x, int _y) {
		x = _x; y = _y;
		f = g = h = 0;
	}

	public void SetDistanceAndUpdate(AStarNode node) {
		h = DistanceTo(node);
		Update();
	}

	/// <summary>
	/// Manhattan distance: from (1, 2) to (4, 0) it gives 3 + 2 = 5.
	/// </summary>
	public int DistanceTo(AStarNode node) {
		return Mathf.Abs(x - node.x) + Mathf.Abs(y - node.y);
	}

	public void Update() {
		f = g + h;
	}

	public override string ToString() {
		return "[ " + x + " " + y + " ] f " + f + " g " + g + " h " + h;
	}

	public bool Equals(AStarNode n) {
		return (x == n.x && y == n.y);
	}

	/// <summary>
	/// Hashes the text "x y", so two separate (3, 4) nodes that Equals matches also land together
	/// as dictionary and list keys.
	/// </summary>
	public override int GetHashCode() {
		return (string.Empty + x + " " + y).GetHashCode();
	}

	public int CompareTo(AStarNode other) {
		return f.CompareTo(other.f);
	}
}

public class AStar {
	public delegate List<AStarNode> GetNeighbors(AStarNode node);


	private GetNeighbors getNeighbors;

	private List<AStarNode> closedSet, openSet;
	private Dictionary<AStarNode, AStarNode> cameFrom;
	private AStarNode start, end;

	/// <summary>
	/// Total seconds of search allowed across all calls. Each call subtracts the time it spent, and
	/// Clear does not restore it.
	/// </summary>
	public double remainingTime = 2;
	private float delayChunk = 0.015f;

	public AStar(GetNeighbors _getNeighbors) {
		getNeighbors = _getNeighbors;
	}

	public void Clear() {
		openSet = null;
	}

	public List<AStarNode> GetClosedSet() {
		return closedSet;
	}

	public List<AStarNode> GetOpenSet() {
		return openSet;
	}

	/// <summary>
	/// Returns true once the search is over and false while it still needs more calls. On success
	/// found is true and list runs from start to end inclusive. The coordinates are only read when
	/// no search is in progress.
	/// </summary>
	public bool FindPath(int x0, int y0, int x1, int y1, out List<AStarNode> list, out bool found) {
		if (openSet == null) {
			closedSet = new List<AStarNode>();
			openSet = new List<AStarNode>();
			cameFrom = new Dictionary<AStarNode, AStarNode>();

			start = new AStarNode(x0, y0);
			end = new AStarNode(x1, y1);
			start.h = start.DistanceTo(end);
			start.Update();
			openSet.Add(start);
		}

		DateTime beginTime = DateTime.Now;
		// Each call works for at most delayChunk seconds (0.015) before it yields. openSet is kept
		// sorted ascending by f, so index 0 is always the cheapest node.
		while (openSet.Count > 0 && (DateTime.Now - beginTime).TotalSeconds < delayChunk) {
			AStarNode current = openSet[0];
			if (current.Equals(end)) {
				list = GetPath(cameFrom, end);
				openSet = null;
				found = true;
				return true;
			}
			openSet.RemoveAt(0);
			closedSet.Add(current);
			closedSet.Sort();

			List<AStarNode> neighbors = getNeighbors(current);
			for (int i = 0; i < neighbors.Count; i++) {
				AStarNode neighbor = neighbors[i];
				if (closedSet.Contains(neighbor))
					continue;

				int tentative_g = current.g + current.DistanceTo(neighbor);
				bool isBetter = false;

				if (!openSet.Contains(neighbor)) {
					openSet.Add(neighbor);
					neighbor.h = neighbor.DistanceTo(end);
					isBetter = true;
				} else if (tentative_g < openSet.Find((AStarNode n) => n.Equals(neighbor)).g) {
					isBetter = true;
				}
				if (isBetter) {
					AStarNode item = openSet.Find((AStarNode n) => n.Equals(neighbor));
					item.g = tentative_g;
					item.Update();
					openSet.Sort();
					cameFrom[neighbor] = current;
				}
			}
		}
		// Both an empty open list and a used-up time budget end the search as not found, reset the
		// search state and report the search as finished.
		remainingTime -= (DateTime.Now - beginTime).TotalSeconds;
		if (openSet.Count == 0 || remainingTime < 0) {
			list = null;
			found = false;
			openSet = null;
			return true;
		}
		list = null;
		found = false;
		return false;
	}

	public List<AStarNode> GetPath(Dictionary<AStarNode, AStarNode> cameFrom, AStarNode current) {
		if (cameFrom.ContainsKey(current)) {
			List<AStarNode> list = GetPath(cameFrom, cameFrom[current]);
			list.Add(current);
			return list;
		}
		List<AStarNode> defaultList = new List<AStarNode>();
		defaultList.Add(current);
		return defaultList;
	}
}
