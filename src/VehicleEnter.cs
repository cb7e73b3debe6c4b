/*
 * Lets the local player drive a vehicle. Trigger callbacks mark the vehicle as near and point the
 * static EnterableVehicle at it. The button handlers act on that static vehicle, not on their own
 * instance. GetIn and GetOut switch the character, the synced user, the camera and the controls.
 * Update checks the driver every frame and forces an exit.
 */
using CoverShooter;
using UnityEngine;

/// <summary>
/// On a vehicle with a trigger around it. While the local player stands in the trigger the enter
/// button shows and the vehicle is EnterableVehicle. Enter and Exit are the button handlers; the
/// driver also leaves when dead or when VehicleID is reset to -1 (CharacterHealth,
/// VehicleCharacterCollider).
/// </summary>
public class VehicleEnter : MonoBehaviour
{
    /// <summary>
    /// This holds the last vehicle whose trigger the local player entered. Leaving the trigger
    /// clears near but not this reference, so Enter also checks near.
    /// </summary>
    public static VehicleEnter EnterableVehicle;

    public int VehicleID;
    public SynchronizeVehicle syncVehicle;
    [SerializeField]
    Vector3 ExitOffset = new Vector3(-2.5f, 0, 0);

    CharacterMotor driver;
    bool driving;
    bool near;

    void Awake()
    {
        if (!syncVehicle)
        {
            syncVehicle = GetComponent<SynchronizeVehicle>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Matching on the root transform lets any child collider of the player count, and near
        // stops several colliders from entering twice.
        if (!near && !driving && CharacterMotor.myPlayerT && other.transform.root == CharacterMotor.myPlayerT)
        {
            near = true;
            EnterableVehicle = this;
            GuiManager.instance.ShowEnter();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (near && CharacterMotor.myPlayerT && other.transform.root == CharacterMotor.myPlayerT)
        {
            near = false;
            GuiManager.instance.HideEnter();
        }
    }

    void Update()
    {
        if (driving && (!driver || !driver.IsAlive || driver.VehicleID == -1))
        {
            GetOut();
        }
    }

    public void Enter()
    {
        CharacterMotor motor = CharacterMotor.myPlayer;
        if (EnterableVehicle && EnterableVehicle.near && motor && motor.IsAlive && !motor.VehicleMode)
        {
            EnterableVehicle.GetIn(motor);
        }
    }

    public void Exit()
    {
        if (EnterableVehicle && EnterableVehicle.driving)
        {
            EnterableVehicle.GetOut();
        }
    }

    void GetIn(CharacterMotor motor)
    {
        // With near cleared and the button hidden, a second Enter while driving fails its near
        // check.
        near = false;
        GuiManager.instance.HideEnter();
        driving = true;
        driver = motor;
        motor.VehicleMode = true;
        motor.VehicleID = VehicleID;
        motor.Hide();
        if (syncVehicle)
        {
            syncVehicle.User = motor;
        }
        IngameManager.instance.VehicleCamera();
        GuiManager.instance.VehicleControlls();
    }

    void GetOut()
    {
        driving = false;
        if (driver)
        {
            driver.VehicleMode = false;
            driver.VehicleID = -1;
            // ExitOffset is in the vehicle's local space, so by default the driver is placed 2.5
            // units to the vehicle's left.
            driver.transform.position = transform.TransformPoint(ExitOffset);
            driver.Show();
        }
        driver = null;
        if (syncVehicle)
        {
            // Setting null sends -1 to the other clients, so they clear their driver as well.
            syncVehicle.User = null;
        }
        IngameManager.instance.PlayerCamera();
        GuiManager.instance.PlayerControlls();
    }
}
