// Namespaces that files of the game name only in a using directive.
namespace GameOptions { }
namespace DataLoader { }
namespace Ixtefen.Extensions { }
namespace miraTo.Performer { }
namespace P2T { }
