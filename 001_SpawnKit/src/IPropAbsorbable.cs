/*
 * Marks the props a magnet may pull when MagnetCollider.enableProp is on.
 */
public interface IPropAbsorbable
{
}
