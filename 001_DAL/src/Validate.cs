/*
 * Declares a predicate delegate that takes any object and returns a bool.
 */
namespace DAL
{
    public delegate bool EmptyValidate(object value);
}
