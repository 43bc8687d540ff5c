/*
 * Default interface methods toggle IsActive; call them through an IInputAction reference.
 */
namespace Systems
{
    public interface IInputAction
    {
        public bool IsActive { get; set; }

        public void Enable()
        {
            IsActive = true;
        }

        public void Disable()
        {
            IsActive = false;
        }
    }
}
