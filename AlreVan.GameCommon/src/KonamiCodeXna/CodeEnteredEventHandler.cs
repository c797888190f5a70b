/*
 * Handler signature taking the sender and KonamiCodeEventArgs.
 */
namespace KonamiCodeXna {
    public delegate void CodeEnteredEventHandler(object sender, KonamiCodeEventArgs e);
}
