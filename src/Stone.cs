/*
 * Tags a stone with the pit it lies in, or none.
 */
using UnityEngine;

class Stone : MonoBehaviour {
    [SerializeField]
    internal int? PitId;
}
