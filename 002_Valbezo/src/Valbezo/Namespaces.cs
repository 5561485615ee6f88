/*
 * Namespaces the scripts name in `using` lines although nothing in them is used.
 */
namespace Valbezo.TaskMonad
{
}

namespace Valbezo.Dynamic
{
}

namespace mutils
{
}
