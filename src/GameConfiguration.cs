/*
 * Serializable settings holder whose only field is a bool flag.
 */
using System;

[Serializable]
public class GameConfiguration
{
	public bool dummy;
}
