/*
 * Per-view component giving the status-bar title and the navigation kind of its view.
 */
using Assets.scripts.Kernel.Common;

namespace Assets.scripts{
    public class StatusType : JigsawBehaviour{
		
        public enum Type {Start,Tab,SubCategory,Detail}
        public string StatusTitle;
        public Type type;
   
    }
}
