/*
 * Choice between an orthographic and a perspective projection.
 */
namespace AlreVan.GameCommon {
    public enum ProjectionMode {
        Orthographic,
        Perspective
    }
}
