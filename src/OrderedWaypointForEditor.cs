/*
 * A component whose Order value the Inspector limits to 0–50 with a slider.
 */
using System;
using UnityEngine;

public class OrderedWaypointForEditor : MonoBehaviour
{
    [Range(0, 50)]
    public int Order;
}
