using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class PathRequestManager : MonoBehaviour {
	public static PathRequestManager instance;
    public Pathfinding pathfinding;

    /// <summary>
    /// Finished paths from FinishProcessingPath, which may run on the worker; emptied in Update on
    /// the main thread.
    /// </summary>
    private Queue<PathResult> results = new Queue<PathResult>();
    static List<Thread> threads = new List<Thread>();
    static Queue<PathRequest> currentRequests = new Queue<PathRequest>();
    /// <summary>
    /// Staging queue with no limit; requests wait here until currentRequests has room.
    /// </summary>
    private static Queue<PathRequest> toDo = new Queue<PathRequest>();

    public bool run;
    public TextMeshProUGUI text;

    public int pathsRequsted;
    public int pathsCompleted;

    public int maxJobs = 3;

    private static Thread main;
    private bool abort;
    public int mainId = -1;

    public bool usingThreading;
    public static bool shouldRun = true;
    public int activeThreads;

    void Awake() {
        instance = this;
        instance.pathfinding = GetComponent<Pathfinding>();
    }

    void Start() {
        main = Thread.CurrentThread;
        mainId = main.ManagedThreadId;

        shouldRun = true;
        currentRequests.Clear();
        toDo.Clear();
        threads.Clear();
        results.Clear();

        // A single-core machine never uses threading, whatever the inspector says.
        if(Environment.ProcessorCount <= 1) { usingThreading = false; return; }

        if(usingThreading)
            StartCoroutine(CreateThreads());
    }

    /// <summary>
    /// activeThreads records half the processor count (for example 8 gives 4), while this coroutine
    /// starts one worker thread.
    /// </summary>
    IEnumerator CreateThreads() {
        int threadCount = 0;
        yield return new WaitForSeconds(1f);

        if (Environment.ProcessorCount >= 2) {
            threadCount = Environment.ProcessorCount / 2;
        }

        activeThreads = threadCount;

        if(threadCount == 0) {
            usingThreading = false;
        }

        var t = new Thread(() => 
        {
            ThreadLoop();
        });

        t.Start();
        threads.Add(t);

        // Also ends this coroutine, along with any other coroutine on this component.
        StopAllCoroutines();
    }

    void ThreadLoop() {
        while(shouldRun) {
            Thread.Sleep(500);
            if(instance.abort) {
                return;
            }

            if(currentRequests.Count > 0) {
                // Dequeuing shrinks Count as i grows, so one pass handles about half of the
                // queued requests, and the rest wait for the next wake. Only the dequeue holds the
                // lock, so the main thread is not kept waiting through a search.
                for(int i = 0; i < currentRequests.Count; i++) {
                    if(instance.abort || !shouldRun) {
                        return;
                    }

                    PathRequest currentRequest;
                    lock(currentRequests) {
                        if(!currentRequests.TryDequeue(out currentRequest)) return;
                    }
                    instance.pathfinding.FindPath(currentRequest, FinishProcessingPath);
                }
            }
        }
    }

    /// <summary>
    /// Also called from AIManager.OnDisable; the flags are set before StopThreads so the worker
    /// leaves its loop and Join can return.
    /// </summary>
    public void OnDisable() {
        shouldRun = false;
        instance.abort = true;
        instance.pathfinding.shouldRun = false;
        StopThreads();
    }

    public void OnApplicationQuit() {
        OnDisable();
    }

    public static void StopThreads() {
        lock(currentRequests) {
            currentRequests.Clear();
            toDo.Clear();
        }

        if(threads.Count <= 0) return;
        
        shouldRun = false;

        for(int i = 0; i < threads.Count; i++) {            
            // Join can wait up to the worker's 500 ms sleep plus any search in progress.
            threads[i].Join();
        }
        threads.Clear();
    }

    public void Reset() {
        results.Clear();
    }

    void Update() {
        if(!usingThreading) {
            // Single-threaded mode: one result delivered, one request promoted and one search run
            // per frame.
            if(results.Count > 0) {
                PathResult result = results.Dequeue();
                result.callback(result.path, result.success, result.originalReq);
            }

            if(toDo.Count > 0 && currentRequests.Count < maxJobs) {
                currentRequests.Enqueue(toDo.Dequeue());
            }

            if(currentRequests.Count > 0) {
                PathRequest currentRequest = currentRequests.Dequeue();
                instance.pathfinding.FindPath(currentRequest, FinishProcessingPath);
            }

        } else {
            // Keeps the Pathfinding component's flag in step with the static flag.
            if(pathfinding != null && pathfinding.shouldRun != shouldRun) {
                pathfinding.shouldRun = shouldRun;
            }

            if(results.Count > 0) {
                // The count is taken before locking, so results added meanwhile wait for the next
                // frame.
                int itemsInQueue = results.Count;

                lock(results) {
                    for(int i = 0; i < itemsInQueue; i++) {
                        PathResult result = results.Dequeue();
                        // Callbacks run here on the main thread, even for paths found on the
                        // worker.
                        result.callback(result.path, result.success, result.originalReq);
                        pathsCompleted++;
                    }
                }
            }

            if(toDo.Count > 0 && currentRequests.Count < maxJobs) {
                lock(currentRequests) {
                    pathsRequsted++;
                    currentRequests.Enqueue(toDo.Dequeue());
                }
            }
        }
    }

    public static void RequestPath(PathRequest request) {
        toDo.Enqueue(request);
    }

    public void FinishProcessingPath(PathResult result) {
        lock(results) {
            results.Enqueue(result);
        }
    }
}

/// <summary>
/// Carries the requester's callback alongside the finished path and original request, so Update can
/// call it back.
/// </summary>
public struct PathResult {
    public Vector3[] path;
    public PathRequest originalReq;
    public bool success;
    public Action<Vector3[], bool, PathRequest> callback;

    public PathResult(Vector3[] path, bool success, Action<Vector3[], bool, PathRequest> callback, PathRequest originalReq) {
        this.path = path;
        this.callback = callback;
        this.success = success;
        this.originalReq = originalReq;
    }
}

public struct PathRequest {
        public Vector3 pathStart;
        public Vector3 pathEnd;
        public Action<Vector3[], bool, PathRequest> callback;

        public PathRequest(Vector3 _start, Vector3 _end, Action<Vector3[], bool, PathRequest> _callback) {
            pathStart = _start;
            pathEnd = _end;
            callback = _callback;
        }
}
