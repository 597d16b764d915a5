/*
 * Namespaces that only using lines name and that none of the project's types belongs to. A
 * namespace exists for the compiler only once it holds a type, so each holds one empty internal
 * marker; nothing refers to these markers.
 */

namespace AlveMex.Models.DLC
{
    // Named by SocketController.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Managers
{
    // Named by BonusBase and BonusItem.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Types
{
    // Named by SlotsEngine.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.UI.Loading
{
    // Named by SlotsEngine.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Menu
{
    // Named by NetworkConnection.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Knights
{
    // Named by KnightsEngine and KnightsInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Elves
{
    // Named by ElvesEngine and ElvesInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Cats
{
    // Named by CatsInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Chicago
{
    // Named by ChicagoInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.ChocolateFactory
{
    // Named by ChocolateFactoryInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.CreepyHalloween
{
    // Named by CreepyHalloweenInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Disco80s
{
    // Named by Disco80sInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Dragons
{
    // Named by DragonsInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Farm
{
    // Named by FarmEngine.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.FrozenQueen
{
    // Named by FrozenQueenEngine.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Pirates
{
    // Named by PiratesInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Rapunzel
{
    // Named by RapunzelInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace AlveMex.Sakura
{
    // Named by SakuraInterface.
    internal static class NamespaceMarker
    {
    }
}

namespace QuabeTo.PopUps
{
    // Named by NetworkConnection.
    internal static class NamespaceMarker
    {
    }
}
