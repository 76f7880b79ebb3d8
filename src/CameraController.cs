/*
 * Positions the game camera in response to per-step calls from outside: MyFixedUpdate first eases
 * Y after the player, then sets X by the current CameraMovement mode. SetFloor picks that mode
 * from the floor the player enters and sets the pan target, while SetPowerupState,
 * SetCameraToPowerupFollow and InitBoostStart switch to special modes. The modes share xLerpTimer,
 * newCameraPosition and the two follow locks, so a pan started by one mode carries on in the next.
 * During a boost start, UpdateBoostStart moves the camera from its own stored position.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    private enum State
    {
        PAUSED,
        RUNNING,
        GAME_OVER
    }
    public static CameraController Instance;

    private Vector3 startPosition;
    public PlayerController playerController;

    // Pan vars

    public float CameraPanLerpTime = 1f;
    private float xLerpTimer = 0f;

    // Jump Powerup Vars
    private float powerupGrowTimer = 0f;
    private float powerupShrinkTimer = 0f;
    private float powerupJumpTimer = 0f;
    private float powerupXStartPos;

    private FloorController currentFloorController;
    private bool followRightLocked;
    private bool followLeftLocked;
    private Vector3 newCameraPosition;

    private float defaultLockedPositionX;
    private float panLeftRightMinX;
    private float panLeftRightMaxX;
    private int boostStartToFloor;
    private Vector3 boostStartCurrentPosition;

    private CameraMovement cameraMovement;

    private void Awake()
    {
        Instance = this;
        startPosition = gameObject.transform.position;

        Application.targetFrameRate = 60;

        // Below a 9:16 aspect the orthographic size is scaled up so the visible width stays what
        // it is at 9:16; at aspect 0.45 the multiplier is 1.25, and width = 2 × size × aspect
        // stays constant.
        if(Camera.main.aspect < 0.5625f)
        {
            float tempMultiplier = 0.5625f / Camera.main.aspect;
            Constants.CAMERA_SIZE = Constants.BASE_CAMERA_SIZE * tempMultiplier;
            Camera.main.orthographicSize = Constants.CAMERA_SIZE;
        }
    }

    public void MyFixedUpdate()
    {
        Vector3 currentPos = gameObject.transform.position;
        Vector3 playerPos = playerController.GetPosition();

        // A sideways powerup jump overrides whatever mode the floor set, on every step it lasts.
        if(playerController.PowerupJumpingSideways())
        {
            cameraMovement = CameraMovement.POWERUP_JUMP_FOLLOW;
        }

        // Y is settled first for every mode; the mode handlers below only change X.
        currentPos = updateVertical(currentPos, playerPos);

        switch (cameraMovement)
        {
            case CameraMovement.DEFAULT:
                currentPos = updateDefault(currentPos, playerPos);
                break;

            case CameraMovement.PAN:
                currentPos = updatePan(currentPos, playerPos);
                break;

            case CameraMovement.FOLLOW:
                currentPos = updateFollow(currentPos, playerPos);
                break;

            case CameraMovement.PAN_LEFT_RIGHT:
                currentPos = updatePanLeftRight(currentPos, playerPos);
                break;

            case CameraMovement.POWERUP_JUMP_FOLLOW:
                currentPos = updatePowerupJumpFollow(currentPos, playerPos);
                break;

            // The position is left as it is here; in this mode UpdateBoostStart places the camera.
            case CameraMovement.BOOST_START:

                break;
        }

        gameObject.transform.position = currentPos;
    }

    /** Returns true if the camera is in the right position */
    public bool MyResetCameraUpdate()
    {
        // The velocity SmoothDamp writes back is added straight to the position, and true is
        // returned once the camera is within 35 units of where it started.
        Vector3 velocity = Vector3.zero;

        Vector3.SmoothDamp(gameObject.transform.position, startPosition, ref velocity, 0.7f);
        gameObject.transform.position += velocity;

        return (startPosition - gameObject.transform.position).magnitude < 35;
    }

    /// <summary>
    /// Eases the camera toward 320 units above the player, but only upward, then clamps so the
    /// player is never more than 450 above the camera centre; player y 1000 with camera y 400 gives
    /// a gap of 600, so the camera jumps to 550.
    /// </summary>
    private Vector3 updateVertical(Vector3 currentPos, Vector3 playerPos)
    {
        Vector3 velocity = Vector3.zero;


        Vector3 newPosition = playerPos + new Vector3(0, 320);

        // Vertical movement
        Vector3.SmoothDamp(currentPos, newPosition, ref velocity, 1f);
        if (velocity.y >= 0)
        {
            currentPos.y += velocity.y;
        }

        // Player can only get X pixels from Y position
        if(playerPos.y - currentPos.y > 450f)
        {
            currentPos.y = playerPos.y - 450f;
        }

        return currentPos;
    }

    /// <summary>
    /// In a safety-zone floor the camera pans and then re-targets the platform centre under the
    /// player, storing it as the locked X; elsewhere it eases back to that locked X until the
    /// shared timer reaches 1.
    /// </summary>
    private Vector3 updateDefault(Vector3 currentPos, Vector3 playerPos)
    {
        if (FloorManager.IsFloorSafeyZone(currentFloorController))
        {
            followLeftLocked = followRightLocked = false;
            currentPos = updatePan(currentPos, playerPos);
            defaultLockedPositionX = newCameraPosition.x = currentFloorController.GetCenterOfPlatform(playerPos.x);
        }
        else if(currentPos.x != defaultLockedPositionX && xLerpTimer < 1)
        {
            // xLerpTimer is shared by every pan mode and must be reset to 0 before a new pan
            // starts, otherwise the pan snaps or does not move.
            xLerpTimer += Time.deltaTime / CameraPanLerpTime;
            currentPos.x = Mathf.Lerp(currentPos.x, defaultLockedPositionX, xLerpTimer);
        }

        return currentPos;
    }

    /// <summary>
    /// Each step lerps from the current X with a growing t, so the motion eases out; after
    /// CameraPanLerpTime seconds t passes 1 and X snaps to the target. With a lerp time of 1 and a
    /// step of 0.02 s this takes 50 steps.
    /// </summary>
    private Vector3 updatePan(Vector3 currentPos, Vector3 playerPos)
    {
        // LerpX
        if (xLerpTimer < 1)
        {
            xLerpTimer += Time.deltaTime / CameraPanLerpTime;
            currentPos.x = Mathf.Lerp(currentPos.x, newCameraPosition.x, xLerpTimer);
        }
        else
        {
            currentPos.x = newCameraPosition.x;
        }

        return currentPos;
    }
    

    /// <summary>
    /// Safety floors clear both locks and pan; the floor before a safety zone pans but keeps the
    /// locks. Otherwise the camera follows 150 units ahead of the player's direction, the timer
    /// growing at a third per second.
    /// </summary>
    private Vector3 updateFollow(Vector3 currentPos, Vector3 playerPos)
    {
        if(FloorManager.IsFloorSafeyZone(currentFloorController))
        {
            followLeftLocked = false;
            followRightLocked = false;
            currentPos = updatePan(currentPos, playerPos);
            return currentPos;
        }
        else if(FloorManager.IsNextFloorSafetyZone(currentFloorController))
        {
            currentPos = updatePan(currentPos, playerPos);
            return currentPos;
        }

    
        xLerpTimer += Time.deltaTime / 3f;
            
        bool isMovingRight = playerController.IsMovingRight();
        
        // Locked
        if ((followLeftLocked && isMovingRight) || (followRightLocked && !isMovingRight))
        {
            xLerpTimer = 0f;
            return currentPos;
        }
        else if (isMovingRight && !followLeftLocked)
        {
            followRightLocked = true;
        }
        else if(!isMovingRight && !followRightLocked)    
        {
            followLeftLocked = true;
        }

        // Follow
        if (!followLeftLocked && !followRightLocked)
        {
            return currentPos;
        }

        // Lerp Up vertical camera
        float newPosX = isMovingRight ? 150 : -150;

        // LerpX
        if (xLerpTimer < 1)
        {
            currentPos.x = Mathf.Lerp(currentPos.x, playerPos.x + newPosX, xLerpTimer);
        }
        else
        {
            currentPos.x = playerPos.x + newPosX;
        }

        return currentPos;
    }

    /// <summary>
    /// The target moves only when the chosen half changes by more than 3 units; then the timer
    /// restarts so the new pan eases in, while small changes leave the running pan alone.
    /// </summary>
    private Vector3 updatePanLeftRight(Vector3 currentPos, Vector3 playerPos)
    {
        float centerX = getPanLeftRightCenterX(playerPos.x);

        if(Mathf.Abs(centerX - newCameraPosition.x) > 3f)
        {
            xLerpTimer = 0;
            newCameraPosition.x = centerX;
        }

        return updatePan(currentPos, playerPos);
    }

    // Our pan left right logic splits the floor into chunks of left or right, and pans you side to side.
    //
    //   0  |  1        <-- (imagine as floor 1 of 2)
    // - - - -----
    //   2  |  3
    //
    // Player in 3 right now, but walks left to 2, still falls into the left half of the container
    // ..... |2
    // 3 --> 3 ----     <--- player
    //       2
    private float getPanLeftRightCenterX(float playerPos)
    {
        // Picks the bound nearer the player and returns the quarter point on that side; with
        // bounds 0 and 800, a player at 300 gives 200, at 500 gives 600, and exactly 400 goes to
        // the max side.
        if (Mathf.Abs(playerPos - panLeftRightMinX) < Mathf.Abs(playerPos - panLeftRightMaxX))
        {
            return panLeftRightMinX + (panLeftRightMaxX - panLeftRightMinX) / 4;
        }

        return panLeftRightMaxX - (panLeftRightMaxX - panLeftRightMinX) / 4;

    }

    /// <summary>
    /// X is smoothed toward the floor's camera centre with a 0.3 smooth time, while Y is pinned 320
    /// above the player, the same offset updateVertical aims for.
    /// </summary>
    public void UpdateBoostStart(FloorController currentFloor)
    {
        Vector3 velocity = Vector3.zero;
        Vector3 newPos = boostStartCurrentPosition;
        newPos.x = currentFloor.GetCameraCenterX(boostStartCurrentPosition.x);

        Vector3.SmoothDamp(boostStartCurrentPosition, newPos, ref velocity, .3f);
        boostStartCurrentPosition += velocity;
        boostStartCurrentPosition.z = -10f;
        boostStartCurrentPosition.y = playerController.gameObject.transform.position.y + 320F;
        gameObject.transform.position = boostStartCurrentPosition;
    }

    #region Powerup Logic

    /// <summary>
    /// Substates other than these three leave the camera where it is.
    /// </summary>
    private Vector3 updatePowerupJumpFollow(Vector3 currentPos, Vector3 playerPos)
    {
        switch (playerController.GetPowerupJumpSubstate())
        {
            case PlayerController.SubState.GROWING:
                return updatePowerupGrowing(currentPos, playerPos);
            case PlayerController.SubState.SHRINKING:
                return updatePowerupShrinking(currentPos, playerPos);
            case PlayerController.SubState.JUMPING:
                return updatePowerupJumping(currentPos, playerPos);
        }

        return currentPos;
    }

    /// <summary>
    /// The timer grows at twice the frame time and is halved in the lerp, so t equals seconds spent
    /// growing and X reaches the player after one second. The lerp runs from the fixed start X, not
    /// the current one.
    /// </summary>
    private Vector3 updatePowerupGrowing(Vector3 currentPos, Vector3 playerPos)
    {
        powerupGrowTimer += Time.deltaTime * 2f;
        currentPos.x = Mathf.Lerp(powerupXStartPos, playerPos.x, powerupGrowTimer / 2f);

        return currentPos;
    }

    /// <summary>
    /// t continues from where growing stopped; after 0.6 s of growing the shrink lerp starts at t =
    /// 0.6.
    /// </summary>
    private Vector3 updatePowerupShrinking(Vector3 currentPos, Vector3 playerPos)
    {
        powerupShrinkTimer += Time.deltaTime * 2f;
        currentPos.x = Mathf.Lerp(powerupXStartPos, playerPos.x, powerupShrinkTimer / 2f + powerupGrowTimer / 2f);

        return currentPos;
    }

    /// <summary>
    /// The grow timer is zeroed here, so the next grow starts its lerp from 0.
    /// </summary>
    private Vector3 updatePowerupJumping(Vector3 currentPos, Vector3 playerPos)
    {
        powerupGrowTimer = 0;
        powerupJumpTimer += Time.deltaTime;

        // The factor 1.2 makes this reach 1 after about 83% of the jump time; with a 1 s jump, at
        // about 0.83 s.
        float powerupJumpPosition = powerupJumpTimer / playerController.PowerupJumpJumpingTime() * 1.2f;
        float addYPos = 150f;

        if (powerupJumpPosition < 1)
        {
            Vector3 velocity = Vector3.zero;
            Vector3 newPos = playerPos;
            Vector3.SmoothDamp(currentPos, newPos, ref velocity, .5f);

            currentPos.x += velocity.x;

            // Extra Logic. If camera gets too far from x
            if (playerPos.x - currentPos.x > 540)
            {
                currentPos.x = playerPos.x - 540 + 200;
            }
            else if (currentPos.x - playerPos.x > 540)
            {
                currentPos.x = playerPos.x + 540 - 200;
            }
        }
        else
        {
            // Once the jump is nearly over, X locks onto the player and the orthographic size
            // returns to the stored camera size.
            currentPos.x = playerPos.x;
            addYPos += 150 * MyScreen.MULTIPLIER;

            Camera.main.orthographicSize = Constants.CAMERA_SIZE;
        }

        return currentPos;
    }

    public void SetPowerupState(PlayerController.SubState powerupState)
    {
        // GROWING records the start X and zeroes every powerup timer before the follow mode
        // starts; LANDED hands control back to the current floor's mode. Other substates change
        // nothing.
        switch (powerupState)
        {
            case PlayerController.SubState.GROWING:
                Vector2 pos = playerController.GetPosition();
                SearchLightController.Instance.SetSize(100f);
                SearchLightController.Instance.FollowTransform(playerController.gameObject.transform);
                powerupXStartPos = gameObject.transform.position.x;
                powerupShrinkTimer = 0;
                powerupGrowTimer = 0;
                powerupJumpTimer = 0;

                cameraMovement = CameraMovement.POWERUP_JUMP_FOLLOW;
                break;

            case PlayerController.SubState.LANDED:
                cameraMovement = currentFloorController.GetCameraMovement();
                SearchLightController.Instance.ExpandThenDismiss();
                break;
        }
    }
    #endregion

    public void SetFloor(FloorController floor, float playerPos)
    {
        // Re-entering the same floor returns here so the running pan is not restarted.
        if (floor.Equals(currentFloorController))
        {
            return;
        }

        // Start Pan logic
        if (FloorManager.IsFloorSafeyZone(floor) 
            || FloorManager.IsFloorSafeyZone(currentFloorController)
            || FloorManager.IsNextFloorSafetyZone(floor)
            || cameraMovement != CameraMovement.FOLLOW)
        {
            xLerpTimer = 0f;
        }

        currentFloorController = floor;
        cameraMovement = floor.GetCameraMovement();

        if(floor.GetCameraMovement() == CameraMovement.PAN_LEFT_RIGHT)
        {

            // Unbounded defaults are passed to the floor's min and max X queries.
            panLeftRightMinX = floor.GetMinX(float.MinValue);
            panLeftRightMaxX = floor.GetMaxX(float.MaxValue);

            newCameraPosition = new Vector3(getPanLeftRightCenterX(playerPos), floor.GetBottomWallPos(), gameObject.transform.position.z);
        }
        else
        {
            newCameraPosition = new Vector3(floor.GetCameraCenterX(playerPos), floor.GetBottomWallPos(), gameObject.transform.position.z);
        }

    }

    /// <summary>
    /// The boost start begins from the player's position and keeps its own copy from then on.
    /// </summary>
    public void InitBoostStart()
    {
        boostStartCurrentPosition = playerController.transform.position;
        cameraMovement = CameraMovement.BOOST_START;
    }
    #region Play Area Functions

    public void SetCameraToPowerupFollow()
    {
        powerupXStartPos = gameObject.transform.position.x;

        powerupGrowTimer = 0;
        powerupJumpTimer = 0;
        cameraMovement = CameraMovement.POWERUP_JUMP_FOLLOW;
    }

    public void ResetCameraToDefault()
    {
        cameraMovement = CameraMovement.DEFAULT;
    }

    #endregion

    public void ResetGame()
    {
        // Clearing the floor means the next SetFloor call is not skipped as the same floor.
        currentFloorController = null;
        gameObject.transform.position = startPosition;
    }

    public void DebugReset()
    {
        currentFloorController = null;
        gameObject.transform.position = startPosition;
    }
}
