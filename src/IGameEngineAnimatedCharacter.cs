using UnityEngine;

/// <summary>
/// Told by a GameEngineAnimatedCharacter about each body part it switches to ragdoll; handed in to
/// InstantiateCharacter.
/// </summary>
public interface IGameEngineAnimatedCharacter
{
	void EnableRagdollForBody(Rigidbody body, GameEngineAnimatedCharacter character);
}
