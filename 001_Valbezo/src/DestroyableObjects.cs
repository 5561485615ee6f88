/*
 * A building or prop that can be shot down; the analytics tell its kind apart. No battlefield
 * places one.
 */
public abstract class DestroyableObjects : Hittable
{
}
