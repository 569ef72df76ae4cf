// Namespaces of the game that some scripts import with `using` but take nothing from.

namespace EnumTypes
{
}

namespace StoreData
{
}

namespace PaymentSystem
{
}

namespace MyExtensions
{
}
