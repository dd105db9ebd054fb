/// <summary>
/// Unity component holding the sprites and text meshes that show one goal's description, reward,
/// progress and obtained mark.
/// </summary>
public class GoalItem : UnityEngine.MonoBehaviour
{
    public tk2dSlicedSprite SpriteBackground;
    public tk2dBaseSprite SpriteObtained;
    public tk2dTextMesh LabelGoalDescription;
    public tk2dTextMesh LabelGoalReward;
    public tk2dTextMesh LabelGoalProgress;
}
