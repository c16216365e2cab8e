/*
 * Adds nothing to Popup, so it only opens, closes and broadcasts UI blocking.
 */
using UnityEngine;

public class CreditsPopup : Popup
{
}
