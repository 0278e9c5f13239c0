/*
 * Placed object that stores its ID and full rotation in State as "ID/rx/ry/rz" and stays inside
 * the world bounds. Start records the start time, finds GameIO on the Player object and applies
 * any state already set. Each frame, Update tracks LifeTime and clamps x and z to the bounds. Once
 * per second it writes the rotation into State and, in multiplayer, syncs the PhotonView. Falling
 * below y -100 destroys the object through the ObjectMachine, which also untracks it.
 */
using GeoEngine;
using Photon.Pun;
using System;
using UnityEngine;

public class PhysicalBehaviour : ObjectBehaviour
{
    public int Epochs { get; set; }
    public float LifeTime { get; set; }
    public float BoundingZone;

    private GameIO GameIO;
    private Quaternion CurrentRotation;
    private float LastPushTime;
    private float StartTime;
    private CarObj Car;
    private bool TriedGetCar = false;

    void Start()
    {
        StartTime = Time.realtimeSinceStartup;
        this.GameIO = GameObject.Find("Player")?.GetComponent<GameIO>();
        OnStateChange();
    }

    void Update()
    {
        LifeTime = Time.realtimeSinceStartup - StartTime;

        // LastPushTime starts at 0, so once the app has run more than a second the first Update
        // publishes immediately.
        if (LastPushTime < Time.realtimeSinceStartup - 1f)
        {
            LastPushTime = Time.realtimeSinceStartup;

            Push();

            if (Global.IsMultiplayer)
            {
                var view = GetComponent<PhotonView>();
                if (view != null)
                {
                    // The view's ViewID is kept equal to ID. Ownership moves to the local player
                    // when a car on this object is controlled or the current owner is inactive.
                    if (view.ViewID != ID)
                        view.ViewID = ID;
                    if (IsControlled() || !view.IsOwnerActive)
                    {
                        if (view.Owner != PhotonNetwork.LocalPlayer)
                            view.TransferOwnership(PhotonNetwork.LocalPlayer);
                    }
                }
            }
        }

        if (this.GameIO != null)
        {
            var bounds = GameIO.World.GetWorldBounds();
            // bounds is read as left, top, right, bottom. X is clamped between entries 0 and 2, and Z
            // between entries 1 and 3, each inset by BoundingZone.
            float WLeft = (bounds[0] + BoundingZone);
            float WTop = (bounds[1] + BoundingZone);
            float WRight = (bounds[2] - BoundingZone);
            float WBottom = (bounds[3] - BoundingZone);

            // With bounds [0, 0, 100, 100] and BoundingZone 2, x and z are each clamped to [2,
            // 98].
            if (WLeft > this.transform.position.x)
            {
                this.transform.position = new Vector3(WLeft, this.transform.position.y, this.transform.position.z);
            }
            if (WTop > this.transform.position.z)
            {
                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, WTop);
            }
            if (WRight < this.transform.position.x)
            {
                this.transform.position = new Vector3(WRight, this.transform.position.y, this.transform.position.z);
            }
            if (WBottom < this.transform.position.z)
            {
                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, WBottom);
            }

            if (this.transform.position.y < -100f)
            {
                this.GameIO.ObjectMachine.DestroyObject(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Applies a state of at least four '/'-separated parts. Shorter states are ignored. A part
    /// that fails to parse becomes 0, so an unreadable ID sets ID to 0.
    /// </summary>
    public override void OnStateChange()
    {
        if (State != null)
        {
            var parts = State.Split('/');
            if (parts.Length >= 4)
            {
                KeySet.CorrectNumberFormat();
                int.TryParse(parts[0], out int id);
                float.TryParse(parts[1], out float rx);
                float.TryParse(parts[2], out float ry);
                float.TryParse(parts[3], out float rz);

                ID = id;
                this.transform.rotation = Quaternion.Euler(rx, ry, rz);
            }
        }
    }

    void Push()
    {
        if (this.transform.rotation != CurrentRotation)
        {
            var rx = (float)Math.Round(this.transform.rotation.eulerAngles.x, 1);
            var ry = (float)Math.Round(this.transform.rotation.eulerAngles.y, 1);
            var rz = (float)Math.Round(this.transform.rotation.eulerAngles.z, 1);

            // Assigning State runs OnStateChange, which re-applies the rotation rounded to 0.1
            // degrees. CurrentRotation is read after that, so the next comparison uses the rounded
            // rotation.
            State = $"{ID}/{rx}/{ry}/{rz}";
            CurrentRotation = this.transform.rotation;
        }
    }

    /// <summary>
    /// The CarObj lookup runs only once; without a CarObj the object is never counted as
    /// controlled.
    /// </summary>
    public bool IsControlled()
    {
        if (!TriedGetCar)
        {
            Car = GetComponent<CarObj>();
            TriedGetCar = true;
        }
        return Car == null ? false : Car.IsControlled;
    }
}
