// Namespaces that files of the data layer import and that hold nothing the data layer uses.

namespace SharedTask
{
}

namespace Common.HelperExtensions
{
}
