/*
 * Runs path requests one at a time. RequestPath queues a request and starts it if nothing is
 * running. FinishProcessingPath hands the result to that request's callback, then starts the next
 * request in the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PathFindingManager : MonoBehaviour {
    Queue<PathRequest> pathRequestQueue = new Queue<PathRequest> ();
    PathRequest currentPathRequest;

    /// <summary>
    /// Set in Awake. RequestPath reads it, so a call made before this component wakes finds it null
    /// and throws.
    /// </summary>
    static PathFindingManager instance;
    PathFinding pathfinding;
    Grid grid;

    bool isProcessingPath;

    void Awake () {
        instance = this;
        pathfinding = GetComponent<PathFinding>();
        grid = GetComponent<Grid>();
    }

    public static void RequestPath(Vector3 pathStart, Vector3 pathEnd, bool checkOccupied, bool canFly, Action<List<Node>, bool> callback) {
        PathRequest newRequest = new PathRequest(pathStart, pathEnd, checkOccupied, canFly, callback);
        instance.pathRequestQueue.Enqueue(newRequest);
        instance.TryProcessNext();
    }

    void TryProcessNext() {
        if (!isProcessingPath && pathRequestQueue.Count > 0) {
            currentPathRequest = pathRequestQueue.Dequeue();
            isProcessingPath = true;
            pathfinding.StartFindPath(currentPathRequest.pathStart, currentPathRequest.pathEnd, currentPathRequest.canFly, currentPathRequest.checkOccupied);
        }
    }

    /// <summary>
    /// isProcessingPath is cleared only after the callback returns. A request made from inside the
    /// callback is queued, then started by the TryProcessNext call that follows.
    /// </summary>
    public void FinishProcessingPath(List<Node> path, bool success) {
      currentPathRequest.callback(path, success);
      isProcessingPath = false;
      TryProcessNext();
    }

    struct PathRequest {
        public Vector3 pathStart;
        public Vector3 pathEnd;
        public Action<List<Node>,bool> callback;
        public bool checkOccupied;
        public bool canFly;

        public PathRequest(Vector3 _start, Vector3 _end, bool _checkOccupied, bool _canFly, Action<List<Node>, bool> _callback) {
            pathStart = _start;
            pathEnd = _end;
            callback = _callback;
            checkOccupied = _checkOccupied;
            canFly = _canFly;
        }
    }
}
