/*
 * Handles hover and click on one pit, identified by ID. It asks GameController whether that pit
 * may be played. If so, hovering moves the shared point light onto the pit and lights it, and
 * releasing the mouse over the pit submits the move. Leaving the pit or disabling the object turns
 * the light off.
 */
using UnityEngine;

public class PitDeviceInput : MonoBehaviour
{
    [SerializeField]
    private GameObject Controller;

    [SerializeField]
    private GameObject PointLight;

    [SerializeField]
    private int ID;

    [SerializeField]
    private float MaxIntensity = 0.25f;

    private GameController gameController;

    void Start()
    {
        if (Controller != null)
        {
            gameController = Controller.GetComponent<GameController>();
        }
        LightOff();
    }

    void OnDisable()
    {
        if (PointLight != null)
        {
            LightOff();
        }
    }

    void OnMouseEnter()
    {
        if (!gameController.CanMove(ID))
            return;

        // Several pits can share one light, so the light is moved onto this pit before it is lit.
        PointLight.transform.position = gameObject.transform.position;
        LightOn();
    }

    void OnMouseExit()
    {
        LightOff();
    }

    /// <summary>
    /// Fires only when the mouse is pressed and released over this same collider.
    /// </summary>
    void OnMouseUpAsButton()
    {
        if (!gameController.CanMove(ID))
            return;

        gameController.PlayerMove(ID);
    }

    private void LightOn()
    {
        PointLight.GetComponent<Light>().intensity = MaxIntensity;
    }

    private void LightOff()
    {
        PointLight.GetComponent<Light>().intensity = 0;
    }
}
