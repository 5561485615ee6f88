/*
 * A stage that is a full game screen: PrefabSubStageStage parents it under the popup anchor, like
 * the stages that carry a UI panel.
 */
public class GameScreenStage : AbstractStage
{
}
