using RalriNia.Model.ComponentModel;
using System;
using System.Collections.Generic;

namespace RalriNia.Model.Garbage
{
    /// <summary>
    /// Plain data without change notification: properties edited after binding are not pushed to
    /// the interface.
    /// </summary>
    public class GroupMenu
    {
        /// <summary>
        /// Имя для привязки
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// заголовок для отображения после категорий
        /// </summary>
        public string TitleName { get; set; }
        /// <summary>
        /// краткое описание для отображения в подсказке меню 
        /// </summary>
        public string Description { get; set; }
        public MenuIcon Image { get; set; }
        public MenuIcon HoverImage { get; set; }
        /// <summary>
        /// Подкатегория меню из класса EnumCleanerMenu
        /// </summary>
        public Enums.EnumCleanerMenu Tag { get; set; }
        /// <summary>
        /// Unlike Tag, a free string not limited to EnumCleanerMenu values.
        /// </summary>
        public string GroupTag { get; set; }
        /// <summary>
        /// список типов, которые данное меню содержит
        /// </summary>
        public List<Type> types { get; set; }

    }
}
