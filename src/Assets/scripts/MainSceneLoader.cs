using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Configurations;
using Assets.scripts.Kernel.Products;
using Assets.scripts.Kernel.Tasks;

namespace Assets.scripts
{
    /// <summary>
    /// Loads the configurations on each start of the Main scene, so its new views get them, and the
    /// photo packs once, as blocking works: Play waits until both have ended, whether they worked
    /// or not.
    /// </summary>
    public class MainSceneLoader : JigsawBehaviour
    {
        private static bool _started;

        protected override void OnAwake()
        {
            base.OnAwake();
            var works = BlockingWorkStateManager.Instance;
            works.RegisterWork(BlockingWorkStateManager.WorkId.LoadConfigurations);
            var configurationsTask = new LoadConfigurationsTask();
            configurationsTask.Ended += (sender, args) =>
            {
                ConfigurationsManager.Current.Load(configurationsTask.Result);
                works.NotifyWorkDone(BlockingWorkStateManager.WorkId.LoadConfigurations);
            };
            configurationsTask.ExecuteCoroutine(this);
            if (_started)
            {
                return;
            }
            _started = true;
            works.RegisterWork(BlockingWorkStateManager.WorkId.LoadProductInfo);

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
