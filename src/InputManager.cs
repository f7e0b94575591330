/*
 * Turns a single-finger swipe into one grid step for the Player component on the same object. Each
 * LateUpdate reads game state from GameController and, while the turn controller is idle, passes
 * the first touch to HandleSwipe. HandleSwipe snaps the swipe to one of eight directions and calls
 * Move. Move chooses between a range attack, a throw, a step, or an interaction with whatever
 * occupies the target cell. Swipe state lives in the m_ fields and carries across frames, so one
 * drag fires only one step until the touch restarts or pauses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour {
  private class GetCardinalDirections {
    public static readonly Vector2
      Up = new Vector2(0f, 1f),
      Down = new Vector2(0f, -1f),
      Right = new Vector2(1f, 0f),
      Left = new Vector2(-1f, 0f),
      UpRight = new Vector2(1f, 1f),
      UpLeft = new Vector2(-1f, 1f),
      DownRight = new Vector2(1f, -1f),
      DownLeft = new Vector2(-1f, -1f);
  }

  private const float TOUCH_HOLD_TIME_LIMIT = 0.2f;
  /// <summary>
  /// Compared against the squared pixel delta of a single frame, so the finger must travel more
  /// than about 4.5 pixels (the square root of 20) in one frame to count as a swipe.
  /// </summary>
  private const float TOUCH_SENSIBILITY = 20f;

  /// <summary>
  /// Set once a drag has produced a step. It blocks further steps from the same drag until Began,
  /// Stationary or Canceled clears it.
  /// </summary>
  private bool m_Moved = false;
  /// <summary>
  /// Seconds the touch has stayed still. It restarts when a touch begins or moves.
  /// </summary>
  private float m_TouchHoldTimer = 0f;
  private Vector2 m_MoveDirection = Vector2.zero;

  private Player player;

  void Awake() {
    player = GetComponent<Player>();
  }

  /// <summary>
  /// Refreshed in each LateUpdate before HandleSwipe runs, so Move, called later in the same frame,
  /// knows which action a swipe should trigger.
  /// </summary>
  bool usingRangeItem = false;
  bool throwingItem = false;

  void LateUpdate() {
    bool acceptingInput = GameController.instance.IsPlaying();
    usingRangeItem = GameController.instance.IsRangeItemInUse();
    throwingItem = GameController.instance.IsThrowingItem();

    // Touches are not read while the turn controller is processing, so touch phases that happen
    // during that time are never recorded.
    if (!GameController.instance.turnController.processing) {
      if(acceptingInput || usingRangeItem) {
        HandleSwipe();
      } else if (throwingItem) {
        HandleSwipe();
      }
    }
  }

  #region Input Methods

  public enum Swipe {
    None,
    Up,
    Down,
    Left,
    Right,
    UpRight,
    UpLeft,
    DownRight,
    DownLeft
  }

  void HandleSwipe() {
    if (Input.touchCount > 0) {
      Touch touch = Input.touches[0];

      // While a UI element is selected, the touch belongs to the interface, so the swipe state is
      // left as it was.
      if (EventSystem.current.currentSelectedGameObject != null) {
        return;
      }

      switch (touch.phase) {
        case TouchPhase.Began: // We just started touching the screen
          m_Moved = false;
          m_MoveDirection = Vector2.zero;
          m_TouchHoldTimer = 0f;
          break;

        case TouchPhase.Canceled:
          m_Moved = false;
          m_MoveDirection = Vector2.zero;
          break;

        // A pause in the middle of a drag clears m_Moved, so carrying on with the drag afterwards
        // can trigger a second step.
        case TouchPhase.Stationary: // We are touching the screen but didn't move
          m_Moved = false;
          m_TouchHoldTimer += Time.deltaTime;
          break;

        case TouchPhase.Moved: // We are touching the screen and moving
          m_TouchHoldTimer = 0f;

          if (m_Moved == false) {
            if (touch.deltaPosition.sqrMagnitude > TOUCH_SENSIBILITY) {
              m_MoveDirection = Input.touches[0].deltaPosition;
              m_MoveDirection.Normalize();
              m_Moved = true;

              if (m_MoveDirection.sqrMagnitude > 0.1f) {
                if (GameController.instance.player.Stats.IsConfused()) {
                  // Random.Range with int bounds excludes the upper bound, so each axis becomes
                  // -1, 0 or 1. For example, (1, 1) normalizes to (0.707, 0.707) and is taken as
                  // up-right. (0, 0) stays zero, matches no direction below, and no step happens.
                  m_MoveDirection.x = Random.Range(-1, 2);
                  m_MoveDirection.y = Random.Range(-1, 2);
                  m_MoveDirection.Normalize();
                }

                //New 8 direction system
                if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.Up) > 0.906f) {
                  Move(0, 1);

                  return; // It was up
                } else if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.Down) > 0.906f) {
                  Move(0, -1);

                  return; // It was down
                } else if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.Left) > 0.906f) {
                  Move(-1, 0);

                  return; // It was left
                } else if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.Right) > 0.906f) {
                  Move(1, 0);

                  return; // It was right
                } else if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.UpRight) > 0.906f) {
                  Move(1, 1);

                  return; // It was upright
                } else if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.UpLeft) > 0.906f) {
                  Move(-1, 1);

                  return; // It was upleft
                } else if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.DownLeft) > 0.906f) {
                  Move(-1, -1);

                  return; // It was downleft
                } else if (Vector2.Dot(m_MoveDirection, GetCardinalDirections.DownRight) > 0.906f) {
                  Move(1, -1);

                  return; // It was downright
                }
              }
            }
          }
          break;
      }
    }
  }

  void Phone() {
    if (Input.touchCount > 0) {
      Touch touch = Input.touches[0];

      if (EventSystem.current.currentSelectedGameObject != null) {
        return;
      }

      switch (touch.phase) {
        case TouchPhase.Began: // We just started touching the screen
          m_Moved = false;
          m_MoveDirection = Vector2.zero;
          m_TouchHoldTimer = 0f;
          break;

        case TouchPhase.Canceled:
          m_Moved = false;
          m_MoveDirection = Vector2.zero;
          break;

        case TouchPhase.Stationary: // We are touching the screen but didn't move
          m_Moved = false;
          m_TouchHoldTimer += Time.deltaTime;
          break;

        case TouchPhase.Moved: // We are touching the screen and moving
          m_TouchHoldTimer = 0f;
          break;
      }
    }
  }

  /// <summary>
  /// Called when the target cell cannot be entered, and acts on what the cell holds. It checks for
  /// an enemy first, then an NPC, then an egg hatcher on the tile layer, then a pet, whose spot the
  /// player swaps into. Any other contents lead to no action.
  /// </summary>
  void HandleNodeAction(Node node, int x, int y) {
    // Attack
    if (node.unitObject != null && node.unitObject.GetComponent<Enemy>() != null) {
      player.Attack(node);
    } else if (node.unitObject != null && node.unitObject.GetComponent<Npc>() != null) { // Talk
      node.unitObject.GetComponent<Npc>().Talk();
    } else if (node.tileObject != null && node.tileObject.GetComponent<EggHatcher>()) {
      node.tileObject.GetComponent<EggHatcher>().Talk();
    } else if (node.unitObject != null && node.unitObject.GetComponent<Pet>() != null) {
      player.SwitchSpot(x, y);
    }
  }

  /// <summary>
  /// Offsets are relative to the player's current cell; for example, (1, -1) targets the cell to
  /// the right and below. A range item in use takes priority over a throw, and a throw takes
  /// priority over walking. Only when the cell cannot be entered is its occupant handled.
  /// </summary>
  void Move(int x, int y) {
    if (usingRangeItem) {
      player.RangeAttack(x, y);
    } else
    if (throwingItem) {
      player.ThrowItem(x, y, true);
    } else if (GameController.instance.gridHelper.PlayerCanMoveTo(player.currentX + x, player.currentY + y)) {
      player.MovePlayer(x, y);
    } else {
      Node node = GameController.instance.gridHelper.NodeAtCoordinates(player.currentX + x, player.currentY + y);

      HandleNodeAction(node, x, y);
    }
  }

  /// <summary>
  /// Makes the same choice as Move with a fixed offset of (-1, 0). MoveRight, MoveUp and MoveDown
  /// repeat it with their own offsets.
  /// </summary>
  void MoveLeft() {
    if (usingRangeItem) {
      player.RangeAttack(-1, 0);
    } else
    if (throwingItem) {
      player.ThrowItem(-1, 0, true);
    } else if (GameController.instance.gridHelper.PlayerCanMoveTo(player.currentX - 1, player.currentY)) {
      player.MovePlayer(-1, 0);
    } else {
      Node node = GameController.instance.gridHelper.NodeAtCoordinates(player.currentX - 1, player.currentY);

      HandleNodeAction(node, -1, 0);
    }
  }

  void MoveRight() {
    if (usingRangeItem) {
      player.RangeAttack(1, 0);
    } else
    if (throwingItem) {
      player.ThrowItem(1, 0, true);
    } else if (GameController.instance.gridHelper.PlayerCanMoveTo(player.currentX + 1, player.currentY)) {
      player.MovePlayer(1, 0);
    } else {
      Node node = GameController.instance.gridHelper.NodeAtCoordinates(player.currentX + 1, player.currentY);

      HandleNodeAction(node, 1, 0);
    }
  }

  void MoveUp() {
    if (usingRangeItem) {
      player.RangeAttack(0, 1);
    } else
    if (throwingItem) {
      player.ThrowItem(0, 1, true);
    } else if (GameController.instance.gridHelper.PlayerCanMoveTo(player.currentX, player.currentY + 1)) {
      player.MovePlayer(0, 1);
    } else {
      Node node = GameController.instance.gridHelper.NodeAtCoordinates(player.currentX, player.currentY + 1);

      HandleNodeAction(node, 0, 1);
    }
  }

  void MoveDown() {
    if (usingRangeItem) {
      player.RangeAttack(0, -1);
    } else
    if (throwingItem) {
      player.ThrowItem(0, -1, true);
    } else if (GameController.instance.gridHelper.PlayerCanMoveTo(player.currentX, player.currentY - 1)) {
      player.MovePlayer(0, -1);
    } else {
      Node node = GameController.instance.gridHelper.NodeAtCoordinates(player.currentX, player.currentY - 1);

      HandleNodeAction(node, 0, -1);
    }
  }

#endregion
}
