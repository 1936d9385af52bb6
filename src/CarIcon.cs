/*
 * Holds a car, a raw position value and sprite and text references; no logic.
 */
using UnityEngine;


public class CarIcon : MonoBehaviour
{
    public float rawPos;
    public Car car;
    public SpriteRenderer bg;
    public SpriteRenderer driverBg;
    public TextMesh tfPos;
    public TextMesh tfDriver;
    public TextMesh console;

}
