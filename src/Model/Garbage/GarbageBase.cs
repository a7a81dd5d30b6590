using RalriNia.Model.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

namespace RalriNia.Model.Garbage
{
    public class GarbageBase : INotifyPropertyChanged
    {
        public string Name { get; set; }
        /// <summary>
        /// заголовок для отображения после категорий, В отличии от заголовка группы, отоброжает общий "размер" категории
        /// </summary>
        public string TitleName { get; set; }
        public string Description { get; set; }
        public virtual MenuIcon Icon { get; set; }
        public MenuIcon HoverIcon { get; set; }
        public virtual long TotalSize { get; set; }
        /// <summary>
        /// Only raises the notification; TotalSize itself is not recomputed here.
        /// </summary>
        public void UpdateTotalSize()
        {
            this.OnPropertyChanged("TotalSize");
        }
        /// <summary>
        /// Выбран ли
        /// true/false - checkbox стоят/нету null - под большим вопросом
        /// </summary> 
        private bool? _isChecked = true;
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
                // TotalSize is re-announced because a change in selection can change the shown
                // size; both events fire even when the value is unchanged.
                this.OnPropertyChanged("TotalSize");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) =>
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        /// <summary>
        /// Выбран или под вопросом
        /// </summary>
        /// <returns></returns>
        public bool IsCheckedOrNull()
        {
            // A null state counts as selected here and also as unselected in IsUnCheckedOrNull, so
            // a null item passes both.
            return IsChecked == true || IsChecked == null;
        }

        public bool IsUnCheckedOrNull()
        {
            return IsChecked == false || IsChecked == null;
        }
        /// <summary>
        /// The base returns zero; types that hold items override these counts.
        /// </summary>
        public virtual long CountIsCheckedOrNullItems { get { return 0; } }
        public virtual long CountItems { get { return 0; } }
        public virtual GarbageBase Parent { get; set; }
        /// <summary>
        /// getter can be null
        /// </summary>
        public virtual List<GarbageBase> GetChild { get; set; }
    }
}
