/// <summary>
/// The local side of the cloud document, which CloudConflictPopup imports; the local state itself is
/// CloudDocumentManager.LocalDocumentState.
/// </summary>
namespace EvneDor.CloudDocument.Local
{
}
