using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Configurations;
using Assets.scripts.Kernel.Products;
using Assets.scripts.Kernel.Tasks;

namespace Assets.scripts
{
    /// <summary>
    /// Loads the configurations and the photo packs once, when the Main scene first starts, as
    /// blocking works: Play waits until both have ended, whether they worked or not.
    /// </summary>
    public class MainSceneLoader : JigsawBehaviour
    {
        private static bool _started;

        protected override void OnAwake()
        {
            base.OnAwake();
            if (_started)
            {
                return;
            }
            _started = true;
            var works = BlockingWorkStateManager.Instance;
            works.RegisterWork(BlockingWorkStateManager.WorkId.LoadConfigurations);
            works.RegisterWork(BlockingWorkStateManager.WorkId.LoadProductInfo);

            var configurationsTask = new LoadConfigurationsTask();
            configurationsTask.Ended += (sender, args) =>
            {
                ConfigurationsManager.Current.Load(configurationsTask.Result);
                works.NotifyWorkDone(BlockingWorkStateManager.WorkId.LoadConfigurations);
            };
            configurationsTask.ExecuteCoroutine(this);

            var packsTask = new LoadPhotoPacksInfoTask();
            packsTask.Ended += (sender, args) =>
            {
                ProductsManager.Current.Loaded += OnProductsLoaded;
                ProductsManager.Current.Load(packsTask.Result ?? new PhotoPack[0]);
            };
            packsTask.ExecuteCoroutine(this);
        }

        private static void OnProductsLoaded(object sender, LoadedEventArgs args)
        {
            ProductsManager.Current.Loaded -= OnProductsLoaded;
            BlockingWorkStateManager.Instance.NotifyWorkDone(BlockingWorkStateManager.WorkId.LoadProductInfo);
        }
    }
}
