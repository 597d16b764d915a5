/*
 * Namespaces that only using lines name and that none of the project's types belongs to. An empty
 * declaration is enough for the compiler to accept a using line that names it.
 */

namespace AlveMex.Models.DLC
{
    // Named by SocketController.
}

namespace AlveMex.Managers
{
    // Named by BonusBase and BonusItem.
}

namespace AlveMex.Types
{
    // Named by SlotsEngine.
}

namespace AlveMex.UI.Loading
{
    // Named by SlotsEngine.
}

namespace AlveMex.Menu
{
    // Named by NetworkConnection.
}

namespace AlveMex.Knights
{
    // Named by KnightsEngine and KnightsInterface.
}

namespace AlveMex.Elves
{
    // Named by ElvesEngine and ElvesInterface.
}

namespace AlveMex.Cats
{
    // Named by CatsInterface.
}

namespace AlveMex.Chicago
{
    // Named by ChicagoInterface.
}

namespace AlveMex.ChocolateFactory
{
    // Named by ChocolateFactoryInterface.
}

namespace AlveMex.CreepyHalloween
{
    // Named by CreepyHalloweenInterface.
}

namespace AlveMex.Disco80s
{
    // Named by Disco80sInterface.
}

namespace AlveMex.Dragons
{
    // Named by DragonsInterface.
}

namespace AlveMex.Farm
{
    // Named by FarmEngine.
}

namespace AlveMex.FrozenQueen
{
    // Named by FrozenQueenEngine.
}

namespace AlveMex.Pirates
{
    // Named by PiratesInterface.
}

namespace AlveMex.Rapunzel
{
    // Named by RapunzelInterface.
}

namespace AlveMex.Sakura
{
    // Named by SakuraInterface.
}

namespace QuabeTo.PopUps
{
    // Named by NetworkConnection.
}
