/*
 * Marks whether this is the first game and links to the following Skillgame.
 */
using UnityEngine;

public class Skillgame : MonoBehaviour
{
    public bool firstGame = false;
    public Skillgame nextGame;

}
