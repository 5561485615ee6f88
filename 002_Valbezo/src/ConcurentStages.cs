/*
 * Base of the stages that run the start-up systems side by side from their own Update while the
 * stage is active (SystemsInitStage, SystemsInitializationStage); it adds nothing to AbstractStage.
 */
public abstract class ConcurentStages : AbstractStage
{
}
